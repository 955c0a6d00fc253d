using System;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// Every member is a compile-time const, so C# copies each value into the calling assembly when
  /// that assembly is built. Changing a number or string here reaches a caller only after the
  /// caller is rebuilt; until then it keeps the old value. Values are unique only within one prefix
  /// group. For example, 0, 1 and 0x0001 recur across many groups, so a stored number means nothing
  /// without the constant set it came from.
  /// </summary>
  public class Constants
  {/*
     * SecureBlackbox Error Codes
     */
    /// <summary>Specified file does not exist.</summary>
    public const int SB_ERROR_ARCHIVE_FILE_NOT_EXISTS = 	40894465;
    /// <summary>Archive has not supported type.</summary>
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_TYPE = 	40894467;
    /// <summary>Archive has not supported source of files.</summary>
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_SOURCE = 	40894468;
    /// <summary>Archive has not supported action.</summary>
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_ACTION = 	40894469;
    /// <summary>Removing of the file from archive, which is in the archive, is not possible.</summary>
    public const int SB_ERROR_ARCHIVE_NOT_DELETE_FILE_IN_ARCHIVE = 	40894470;
    /// <summary>Adding of the file to the archive can not be performed, because the file is already added to it.</summary>
    public const int SB_ERROR_ARCHIVE_FILE_ALREADY_IN_ARCHIVE = 	40894471;
    /// <summary>Files for adding to the archive are not set.</summary>
    public const int SB_ERROR_ARCHIVE_FILES_NOT_SET = 	40894472;
    /// <summary>Specified archive type is not supported by modifying algorithm of the Archive class.</summary>
    public const int SB_ERROR_ARCHIVE_TYPE_NOT_MODIFYING = 	40894473;
    /// <summary>Archive can contain only one file.</summary>
    public const int SB_ERROR_ARCHIVE_CAN_CONTAINE_ONE_FILE = 	40894474;
    /// <summary>File for upgrading not found.</summary>
    public const int SB_ERROR_ARCHIVE_FILE_NOT_FOUND = 	40894475;
    /// <summary>Only new file can be upgraded.</summary>
    public const int SB_ERROR_ARCHIVE_NOT_UPDATE_NEW_FILE = 	40894476;
    /// <summary>Archive can't be processed because it has invalid format.</summary>
    public const int SB_ERROR_ARCHIVE_INVALID = 	40894477;
    /// <summary>Destination file already exists.</summary>
    public const int SB_ERROR_ARCHIVE_OUTPUTFILE_ALREADY_EXISTS = 	40894478;
    /// <summary>Encryption type is not supported.</summary>
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_ENCRYPTION_TYPE = 	40894479;
    /// <summary>Can't compress folders.</summary>
    public const int SB_ERROR_ARCHIVE_CANNOT_CONTAINE_FOLDER = 	40894480;
    /// <summary>Unsupported level of the signature</summary>
    public const int SB_ERROR_ASIC_UNSUPPORTED_LEVEL = 16777217;
    /// <summary>Signature type is not supported</summary>
    public const int SB_ERROR_ASIC_UNSUPPORTED_SIGNATURE_TYPE = 16777219;
    /// <summary>Extraction mode is not supported</summary>
    public const int SB_ERROR_ASIC_UNSUPPORTED_EXTRACTION_MODE = 16777220;
    /// <summary>Specified file does not exist</summary>
    public const int SB_ERROR_ASIC_INPUTFILE_NOT_EXISTS = 16777221;
    /// <summary>Destination file already exists</summary>
    public const int SB_ERROR_ASIC_OUTPUTFILE_ALREADY_EXISTS = 16777222;
    /// <summary>Container already has been signed</summary>
    public const int SB_ERROR_ASIC_CONTAINER_SIGNED = 16777223;
    /// <summary>Container has not been signed</summary>
    public const int SB_ERROR_ASIC_CONTAINER_NOT_SIGNED = 16777224;
    /// <summary>One or several method parameters contain invalid values.</summary>
    public const int SB_ERROR_INVALID_PARAMETER = 	1048577;
    /// <summary>An action on the string storage has failed because the string index is out of bounds.</summary>
    public const int SB_ERROR_INVALID_SETUP = 	1048578;
    /// <summary>The operation cannot be performed in the current class state.</summary>
    public const int SB_ERROR_INVALID_STATE = 	1048579;
    /// <summary>A configuration setting or property contains invalid value.</summary>
    public const int SB_ERROR_INVALID_VALUE = 	1048580;
    /// <summary>No keypair available.</summary>
    public const int SB_ERROR_NO_PRIVATE_KEY = 	1048581;
    /// <summary>Cancelled by request from the events handler.</summary>
    public const int SB_ERROR_CANCELLED_BY_USER = 	1048582;
    /// <summary>Specified file does not exist</summary>
    public const int SB_ERROR_NO_SUCH_FILE = 	1048583;
    /// <summary>Specified feature is not supported.</summary>
    public const int SB_ERROR_UNSUPPORTED_FEATURE = 	1048584;
    /// <summary>An unspecified error occurred</summary>
    public const int SB_ERROR_GENERAL_ERROR = 	1048585;
    /// <summary>Algorithm reassignment is not allowed</summary>
    public const int SB_ERROR_CRYPTO_CANNOT_CHANGE_ALGORITHM = 	42991617;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_CRYPTO_FILE_NOT_EXISTS = 	42991618;
    /// <summary>Can't decrypt input</summary>
    public const int SB_ERROR_CRYPTO_DECRYPTION_FAILED = 	42991619;
    /// <summary>Unsupported file operation passed.</summary>
    public const int SB_ERROR_FTP_UNSUPPORTED_FILE_OPERATION = 	18874369;
    /// <summary>Unsupported Keep-Alive policy.</summary>
    public const int SB_ERROR_HTTP_UNSUPPORTED_KEEPALIVEPOLICY = 	19922945;
    /// <summary>Wrong request filter format.</summary>
    public const int SB_ERROR_HTTP_WRONG_REQUEST_FILTER_FORMAT = 	19922946;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_JADES_INPUTFILE_NOT_EXISTS = 	53477377;
    /// <summary>The request was completed with an unexpected result.</summary>
    public const int SB_ERROR_KMIP_REQUEST_FAILED = 	20971521;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_KMIP_INPUTFILE_NOT_EXISTS = 	20971522;
    /// <summary>Key has an unsupported algorithm</summary>
    public const int SB_ERROR_KMIP_UNSUPPORTED_KEY_ALGORITHM = 	20971523;
    /// <summary>Key is invalid.</summary>
    public const int SB_ERROR_KMIP_INVALID_KEY = 	20971524;
    /// <summary>Message assembly has failed</summary>
    public const int SB_ERROR_MAIL_ASSEMBLY_FAILED = 	22020097;
    /// <summary>Internal parsing failed</summary>
    public const int SB_ERROR_MAIL_PARSING_FAILED = 	22020098;
    /// <summary>No matching decryption certificate available</summary>
    public const int SB_ERROR_MAIL_NO_DECRYPTION_CERTIFICATE = 	22020099;
    /// <summary>An action has failed because the input file does not exist.</summary>
    public const int SB_ERROR_OFFICE_INPUTFILE_NOT_EXISTS = 	24117249;
    /// <summary>Document has an unsupported format.</summary>
    public const int SB_ERROR_OFFICE_UNSUPPORTED_DOCUMENT_FORMAT = 	24117250;
    /// <summary>Document cannot be signed.</summary>
    public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNABLE = 	24117251;
    /// <summary>Document is encrypted, RT property does not contain password to open document.</summary>
    public const int SB_ERROR_OFFICE_DOCUMENT_ENCRYPTED = 	24117253;
    /// <summary>Cannot establish an encryption handler for the specified document.</summary>
    public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTABLE = 	24117254;
    /// <summary>Document is not encrypted.</summary>
    public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTED = 	24117255;
    /// <summary>Document status cannot be determined.</summary>
    public const int SB_ERROR_OFFICE_DOCUMENT_UNKNOWN_ENCRYPTION = 	24117256;
    /// <summary>Document is protected, incorrect password to document.</summary>
    public const int SB_ERROR_OFFICE_INVALID_PASSWORD = 	24117257;
    /// <summary>The document does not contain a signature.</summary>
    public const int SB_ERROR_OFFICE_SIGNATURE_NOT_FOUND = 	24117258;
    /// <summary>User doesn't exist.</summary>
    public const int SB_ERROR_OTP_USER_NOT_FOUND = 	25165825;
    /// <summary>The input file does not exist</summary>
    public const int SB_ERROR_PDF_INPUTFILE_NOT_EXISTS = 	26214401;
    /// <summary>Requested operation on signature object cannot be performed because document is encrypted. Target  document must be opened in decryption mode that allows signing.</summary>
    public const int SB_ERROR_PDF_ENCRYPTED = 	26214402;
    /// <summary>Requested operation on signature object cannot be performed because document is not encrypted. </summary>
    public const int SB_ERROR_PDF_NOT_ENCRYPTED = 	26214403;
    /// <summary>Document is encrypted, password to open document is not specified or is invalid.</summary>
    public const int SB_ERROR_PDF_INVALID_PASSWORD = 	26214405;
    /// <summary>Can't decrypt input, wrong password or no security handler serving the document has been found.</summary>
    public const int SB_ERROR_PDF_DECRYPTION_FAILED = 	26214406;
    /// <summary>Specified file has already been signed and contains a signature.</summary>
    public const int SB_ERROR_PDF_SIGNED = 	26214407;
    /// <summary>Specified file doesn't contain a signature.</summary>
    public const int SB_ERROR_PDF_NOT_SIGNED = 	26214408;
    /// <summary>This item (like a table or an image) is not supported signature object.</summary>
    public const int SB_ERROR_PDF_INAPPROPRIATE_SIGNATURE = 	26214409;
    /// <summary>This feature (like encryption algorithm or filter) is not supported.</summary>
    public const int SB_ERROR_PDF_NOT_SUPPORTED = 	26214410;
    /// <summary>Timestamp server is not set.</summary>
    public const int SB_ERROR_PDF_NO_TIMESTAMP_SERVER = 	26214411;
    /// <summary>Read only property is set; it does not allow to change the document.</summary>
    public const int SB_ERROR_PDF_READONLY = 	26214412;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_PGP_FILE_NOT_EXISTS = 	27262977;
    /// <summary>An operation in which a key is passed to the method, has failed because the specified key is not valid.</summary>
    public const int SB_ERROR_PGP_INVALID_KEY = 	27262978;
    /// <summary>A signing operation is requested, but no secret keypair is available.</summary>
    public const int SB_ERROR_PGP_NO_SECRET_KEY = 	27262980;
    /// <summary>Operations on subkeys are not supported.</summary>
    public const int SB_ERROR_PGP_OPERATION_ON_SUBKEY = 	27262982;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_PKI_INPUTFILE_NOT_EXISTS = 	28311553;
    /// <summary>The data file does not exist.</summary>
    public const int SB_ERROR_PKI_DATAFILE_NOT_EXISTS = 	28311554;
    /// <summary>A timestamping operation failed.</summary>
    public const int SB_ERROR_PKI_TIMESTAMPING_FAILED = 	28311555;
    /// <summary>An error occured while downloading CRL  or client is not set.</summary>
    public const int SB_ERROR_PKI_CRL_ERROR = 	28311556;
    /// <summary>An error occured while receiving OCSP response or client is not set or doesn't have the URL set.</summary>
    public const int SB_ERROR_PKI_OCSP_ERROR = 	28311557;
    /// <summary>The password used to protect the keypair is either missing or invalid.</summary>
    public const int SB_ERROR_PKI_INVALID_PASSWORD = 	28311558;
    /// <summary>PKCS#11 slot could not be found by Id.</summary>
    public const int SB_ERROR_PKI_PKCS11_SLOT_NOT_FOUND = 	28311559;
    /// <summary>A failure has happened during the device authorization phase.</summary>
    public const int SB_ERROR_PKI_BAD_CREDENTIALS = 	28311560;
    /// <summary>An unsupported kind of secure storage has been supplied.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_STORAGE = 	28311561;
    /// <summary>Unsupported type of certificate has been found.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_CERTIFICATE_FORMAT = 	28311562;
    /// <summary>An unsupported algorithm or key size does not allow to perform signing or verification operations.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_SIGNATURE_TYPE = 	28311563;
    /// <summary>Unsupported type of CRL has been found.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_CRL_FORMAT = 	28311564;
    /// <summary>Private key is missing.</summary>
    public const int SB_ERROR_PKI_PRIVATE_KEY_NOT_FOUND = 	28311565;
    /// <summary>Object doesn't have signature with this index.</summary>
    public const int SB_ERROR_PKI_INVALID_SIGNATURE_INDEX = 	28311566;
    /// <summary>This signature level is not supported.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_SIGNATURE_LEVEL = 	28311567;
    /// <summary>This action is not supported by underlying storage.</summary>
    public const int SB_ERROR_PKI_ACTION_NOT_SUPPORTED = 	28311568;
    /// <summary>Wrong asynchronous signing level.</summary>
    public const int SB_ERROR_PKI_BAD_ASYNCSIGN_LEVEL = 	28311569;
    /// <summary>Timestamp server has been already set but this operation requires timestamp server could not be set.</summary>
    public const int SB_ERROR_PKI_TIMESTAMP_SERVER_SET = 	28311570;
    /// <summary>There are multiple certificates, certificate selection is required.</summary>
    public const int SB_ERROR_PKI_MULTIPLE_CERTIFICATES = 	28311571;
    /// <summary>The request was completed with an error.</summary>
    public const int SB_ERROR_PKI_OCSP_REQUEST_FAILED = 	28311572;
    /// <summary>Unsupported type of certificate request has been found.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_CERTREQUEST_FORMAT = 	28311573;
    /// <summary>An unrecognized input format cannot be processed by this operation.</summary>
    public const int SB_ERROR_PKI_UNRECOGNIZED_FORMAT = 	28311574;
    /// <summary>Unsupported type of OCSP response has been found.</summary>
    public const int SB_ERROR_PKI_UNSUPPORTED_OCSP_FORMAT = 	28311575;
    /// <summary>PKCS#11 module could not be found.</summary>
    public const int SB_ERROR_PKI_PKCS11_MODULE_NOT_FOUND = 	28311576;
    /// <summary>Feature is not supported by underlying storage.</summary>
    public const int SB_ERROR_PKI_STORAGE_DOES_NOT_SUPPORT_FEATURE = 	28311577;
    /// <summary>Asynchronous Id is not set.</summary>
    public const int SB_ERROR_PKI_EMPTY_ASYNC_ID = 	28311578;
    /// <summary>Asynchronous Id is invalid.</summary>
    public const int SB_ERROR_PKI_INVALID_ASYNC_ID = 	28311579;
    /// <summary>Document contains no signatures.</summary>
    public const int SB_ERROR_PKI_FILE_NOT_SIGNED = 	28311580;
    /// <summary>Presigned data are not known.</summary>
    public const int SB_ERROR_PKI_NO_PRESIGNED_DATA = 	28311583;
    /// <summary>An unidentified binding is referenced.</summary>
    public const int SB_ERROR_SAML_INVALID_BINDING_NAME = 	30408705;
    /// <summary>An unidentified binding type is referenced.</summary>
    public const int SB_ERROR_SAML_INVALID_BINDING_TYPE = 	30408706;
    /// <summary>Service provider database directory is not set.</summary>
    public const int SB_ERROR_SAML_SP_BASE_DIRECTORY_NOT_SET = 	30408707;
    /// <summary>One or more parameters contain invalid values.</summary>
    public const int SB_ERROR_SAML_INVALID_PARAM = 	30408708;
    /// <summary>Provided data is invalid.</summary>
    public const int SB_ERROR_SAML_INVALID_DATA = 	30408709;
    /// <summary>The resource has not been loaded with Load.</summary>
    public const int SB_ERROR_SAML_NOT_LOADED = 	30408710;
    /// <summary>The resource has not been created with Create.</summary>
    public const int SB_ERROR_SAML_NOT_CREATED = 	30408711;
    /// <summary>Wrong service type.</summary>
    public const int SB_ERROR_SAML_INVALID_SERVICE = 	30408716;
    /// <summary>Multiple endpoints are not supported.</summary>
    public const int SB_ERROR_SAML_MULTIPLE_ENDPOINTS_NOT_SUPPORTED = 	30408717;
    /// <summary>Request processing specific error.</summary>
    public const int SB_ERROR_SAML_PROCESSING_FAILED = 	30408718;
    /// <summary>Session for the specified ID not found.</summary>
    public const int SB_ERROR_SAML_SESSION_NOT_FOUND = 	30408719;
    /// <summary>Unsupported file operation passed.</summary>
    public const int SB_ERROR_SFTP_UNSUPPORTED_FILE_OPERATION = 	31457281;
    /// <summary>Authentication type is invalid.</summary>
    public const int SB_ERROR_SFTP_INVALID_AUTH_TYPE = 	31457282;
    /// <summary>The input file does not exist.</summary>
    public const int SB_ERROR_SOAP_INPUTFILE_NOT_EXISTS = 	33554433;
    /// <summary>Key type is not supported in current context.</summary>
    public const int SB_ERROR_SOAP_INVALID_KEY_TYPE = 	33554434;
    /// <summary>Envelope has no Signature elements.</summary>
    public const int SB_ERROR_SOAP_SIGNATURE_NOT_FOUND = 	33554435;
    /// <summary>Specified algorithm is not supported.</summary>
    public const int SB_ERROR_SOAP_UNSUPPORTED_SIGNATURE_TYPE = 	33554436;
    /// <summary>Response HTTP status code shows the error.</summary>
    public const int SB_ERROR_SOAP_UNEXPECTED_HTTP_STATUS_CODE = 	33554437;
    /// <summary>An error occurred during the service operation.</summary>
    public const int SB_ERROR_SOAP_SERVICE_FAILED = 	33554438;
    /// <summary>You have tried to load or import a key which is not a valid SSH-2 private or public key.</summary>
    public const int SB_ERROR_SSH_INVALID_KEY = 	34603009;
    /// <summary>You have tried to issue a command via the API while another command was still being issued and the API didn't support parallel commands execution.</summary>
    public const int SB_ERROR_SSH_BUSY = 	34603010;
    /// <summary>The SSH server has rejected the command execution request.</summary>
    public const int SB_ERROR_SSH_EXEC_FAILED = 	34603011;
    /// <summary>Failed to read data from the channel.</summary>
    public const int SB_ERROR_SSH_READ_FAILED = 	34603012;
    /// <summary>Failed to send data to the channel.</summary>
    public const int SB_ERROR_SSH_WRITE_FAILED = 	34603013;
    /// <summary>No key has been specified that could be used to sign outgoing data.</summary>
    public const int SB_ERROR_SSH_NO_SIGNING_KEY = 	34603014;
    /// <summary>Input file does not exist</summary>
    public const int SB_ERROR_XML_INPUTFILE_NOT_EXISTS = 	39845889;
    /// <summary>Data file does not exist</summary>
    public const int SB_ERROR_XML_DATAFILE_NOT_EXISTS = 	39845890;
    /// <summary>Specified hash algorithm is not supported.</summary>
    public const int SB_ERROR_XML_UNSUPPORTED_HASH_ALGORITHM = 	39845892;
    /// <summary>Specified key type is not supported.</summary>
    public const int SB_ERROR_XML_UNSUPPORTED_KEY_TYPE = 	39845893;
    /// <summary>XML Encryption method could not be identified.</summary>
    public const int SB_ERROR_XML_INVALID_ENCRYPTION_METHOD = 	39845895;
    /// <summary>Element not found</summary>
    public const int SB_ERROR_XML_NOT_FOUND = 	39845896;
    /// <summary>No Id is set for the node that is subject to binding.</summary>
    public const int SB_ERROR_XML_NO_ELEMENT_ID = 	39845897;
    /// <summary>
    /// From here the codes are much smaller than the per-component codes above. 2562 is 0x0A02,
    /// 3329 is 0x0D01, 8193 is 0x2001. Each block keeps its own high part and counts up, with gaps
    /// (2570 is not assigned here). A new code should follow the last value of its own block. These
    /// OAuth2 codes are a separate range from the SB_OAUTH2_ERROR_* codes starting at 174081.
    /// </summary>
    public const int SB_OAUTH2_ERROR_AUTH_NOT_STARTED = 2562;
    /// <summary>Incorrect authentication code.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_AUTH_CODE = 	2563;
    /// <summary>Failed to obtain the password.</summary>
    public const int SB_OAUTH2_ERROR_AUTH_FAILED = 	2564;
    /// <summary>There is no event handler set to handle launching a web browser.</summary>
    public const int SB_OAUTH2_ERROR_NO_LAUNCH_BROWSER_HANDLER = 	2565;
    /// <summary>The authentication process has timed out.</summary>
    public const int SB_OAUTH2_ERROR_TIMEOUT = 	2566;
    /// <summary>The authentication process was cancelled by user.</summary>
    public const int SB_OAUTH2_ERROR_CANCELLED = 	2567;
    /// <summary>Authentication token is expired.</summary>
    public const int SB_OAUTH2_ERROR_EXPIRED = 	2568;
    /// <summary>Invalid grant type is specified.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_GRANT_TYPE = 	2569;
    /// <summary>Server certificate is expected but is not supplied.</summary>
    public const int SB_OAUTH2_ERROR_NO_SERVER_CERTIFICATE = 	2571;
    /// <summary>Server web listener reported a socket error.</summary>
    public const int SB_OAUTH2_ERROR_SERVER_SOCKET_ERROR = 	2572;
    /// <summary>Server is not currently active.</summary>
    public const int SB_OAUTH2_ERROR_SERVER_NOT_ACTIVE = 	2573;
    /// <summary>Web listener reported an SSL error.</summary>
    public const int SB_OAUTH2_ERROR_SSL_FAILED = 	2574;
    /// <summary>Invalid OpenSSH public key encountered.</summary>
    public const int SB_SSHKEY_ERROR_INVALID_PUBLIC_KEY = 	3329;
    /// <summary>Invalid OpenSSH private key encountered.</summary>
    public const int SB_SSHKEY_ERROR_INVALID_PRIVATE_KEY = 	3330;
    /// <summary>Identity file read error.</summary>
    public const int SB_SSHKEY_ERROR_FILE_READ_ERROR = 	3331;
    /// <summary>Identity file write error.</summary>
    public const int SB_SSHKEY_ERROR_FILE_WRITE_ERROR = 	3332;
    /// <summary>Unsupported key algorithm specified.</summary>
    public const int SB_SSHKEY_ERROR_UNSUPPORTED_ALGORITHM = 	3333;
    /// <summary>Internal error.</summary>
    public const int SB_SSHKEY_ERROR_INTERNAL_ERROR = 	3334;
    /// <summary>Internal buffer space is too small to complete the operation.</summary>
    public const int SB_SSHKEY_ERROR_BUFFER_TOO_SMALL = 	3335;
    /// <summary>No private key is available.</summary>
    public const int SB_SSHKEY_ERROR_NO_PRIVATE_KEY = 	3336;
    /// <summary>Invalid private key passphrase</summary>
    public const int SB_SSHKEY_ERROR_INVALID_PASSPHRASE = 	3337;
    /// <summary>Key file utilizes an unsupported encryption.</summary>
    public const int SB_SSHKEY_ERROR_UNSUPPORTED_PEM_ALGORITHM = 	3338;
    /// <summary>Elliptical curve is not supported by the component.</summary>
    public const int SB_SSHKEY_ERROR_UNSUPPORTED_CURVE = 	3339;
    /// <summary>Parameter set is not supported by the component.</summary>
    public const int SB_SSHKEY_ERROR_UNSUPPORTED_PARAM_SET = 	3340;
    /// <summary>The keys do not share the same algorithm.</summary>
    public const int SB_ERROR_SSH_KEYS_ALGORITHM_MISMATCH = 	3341;
    /// <summary>No signing key has been specified that could be used to sign outgoing data.</summary>
    public const int SB_ERROR_SSH_KEYS_NO_SIGNING_KEY = 	3342;
    /// <summary>Keys local and remote do not match while receiving a public key.</summary>
    public const int SB_ERROR_SSH_KEYS_KEYS_DONT_MATCH = 	3343;
    /// <summary>Message does not contain encrypted data.</summary>
    public const int SB_MESSAGE_ERROR_NO_ENCRYPTED_DATA = 	8193;
    /// <summary>It is not possible to decrupt the message because the certificate, which is required to do it, is absent.</summary>
    public const int SB_MESSAGE_ERROR_NO_CERTIFICATE = 	8194;
    /// <summary>an erorr has been occured while the encoded key(s) was(were) being decrypted</summary>
    public const int SB_MESSAGE_ERROR_KEY_DECRYPTION_FAILED = 	8195;
    /// <summary>Buffer is too small</summary>
    public const int SB_MESSAGE_ERROR_BUFFER_TOO_SMALL = 	8196;
    /// <summary>An erorr has been occured while the encoded content was being decrypted</summary>
    public const int SB_MESSAGE_ERROR_CONTENT_DECRYPTION_FAILED = 	8197;
    /// <summary>Message is invalid.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_FORMAT = 	8198;
    /// <summary>Message does not contain recipients.</summary>
    public const int SB_MESSAGE_ERROR_NO_RECIPIENTS = 	8199;
    /// <summary>Encryption algorithm is not supported by the class.</summary>
    public const int SB_MESSAGE_ERROR_UNSUPPORTED_ALGORITHM = 	8200;
    /// <summary>Message cannot be encrypted.</summary>
    public const int SB_MESSAGE_ERROR_ENCRYPTION_FAILED = 	8201;
    /// <summary>Key length is invalid for the selected algorithm</summary>
    public const int SB_MESSAGE_ERROR_INVALID_KEY_LENGTH = 	8202;
    /// <summary>Message does not contain signature.</summary>
    public const int SB_MESSAGE_ERROR_NO_SIGNED_DATA = 	8203;
    /// <summary>Message has invalid signature.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_SIGNATURE = 	8204;
    /// <summary>Message contains invalid digest.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_DIGEST = 	8205;
    /// <summary>Message cannot be signed.</summary>
    public const int SB_MESSAGE_ERROR_SIGNING_FAILED = 	8206;
    /// <summary>Unspecified error has been occurred.</summary>
    public const int SB_MESSAGE_ERROR_INTERNAL_ERROR = 	8207;
    /// <summary>Message contains invalid MAC.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_MAC = 	8208;
    /// <summary>Signature type is not supported.</summary>
    public const int SB_MESSAGE_ERROR_UNSUPPORTED_SIGNATURE_TYPE = 	8209;
    /// <summary>Message contains invalid countersignature.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_COUNTERSIGNATURE = 	8210;
    /// <summary>Message does not contain signature.</summary>
    public const int SB_MESSAGE_ERROR_DIGEST_NOT_FOUND = 	8211;
    /// <summary>Digest algorithm is not supported.</summary>
    public const int SB_MESSAGE_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 	8212;
    /// <summary>Processing cancelled by user.</summary>
    public const int SB_MESSAGE_ERROR_CANCELLED_BY_USER = 	8213;
    /// <summary>Verification failed.</summary>
    public const int SB_MESSAGE_ERROR_VERIFICATION_FAILED = 	8214;
    /// <summary>Digest calculation failed.</summary>
    public const int SB_MESSAGE_ERROR_DIGEST_CALCULATION_FAILED = 	8215;
    /// <summary>MAC calculation failed.</summary>
    public const int SB_MESSAGE_ERROR_MAC_CALCULATION_FAILED = 	8216;
    /// <summary>TSP Client is not set.</summary>
    public const int SB_MESSAGE_ERROR_TSPCLIENT_NOT_FOUND = 	8217;
    /// <summary>Timestamping response is incorrect.</summary>
    public const int SB_MESSAGE_ERROR_BAD_TIMESTAMP = 	8218;
    /// <summary>Requested RSA key operation has failed.</summary>
    public const int SB_MESSAGE_ERROR_KEYOP_FAILED_RSA = 	8219;
    /// <summary>Requested DSA key operation has failed.</summary>
    public const int SB_MESSAGE_ERROR_KEYOP_FAILED_DSA = 	8220;
    /// <summary>Requested RSA_PSS key operation has failed.</summary>
    public const int SB_MESSAGE_ERROR_KEYOP_FAILED_RSA_PSS = 	8221;
    /// <summary>Compressed data not found in message.</summary>
    public const int SB_MESSAGE_ERROR_NO_COMPRESSED_DATA = 	8222;
    /// <summary>Requested ECDSA key operation has failed.</summary>
    public const int SB_MESSAGE_ERROR_KEYOP_FAILED_EC = 	8223;
    /// <summary>Asynchronous state is incorrect.</summary>
    public const int SB_MESSAGE_ERROR_DC_BAD_ASYNC_STATE = 	8224;
    /// <summary>Remote signing server has reported an error.</summary>
    public const int SB_MESSAGE_ERROR_DC_SERVER_ERROR = 	8225;
    /// <summary>Destination cryptographic module is not available.</summary>
    public const int SB_MESSAGE_ERROR_DC_MODULE_UNAVAILABLE = 	8226;
    /// <summary>Requested GOST R34.10 operation has failed.</summary>
    public const int SB_MESSAGE_ERROR_KEYOP_FAILED_GOST = 	8227;
    /// <summary>Signature timestamping operation cannot be completed.</summary>
    public const int SB_MESSAGE_ERROR_TIMESTAMPING_FAILED = 	8229;
    /// <summary>No timestamped data found in message.</summary>
    public const int SB_MESSAGE_ERROR_NO_TIMESTAMPED_DATA = 	8230;
    /// <summary>Isn't enough memory to perform requested operation</summary>
    public const int SB_MESSAGE_ERROR_ASN_LIMIT_EXCEEDED = 	8231;
    /// <summary>Requested data is not available(e.g. attempt to decrypt detached data).</summary>
    public const int SB_MESSAGE_ERROR_DATA_NOT_AVAILABLE = 	8232;
    /// <summary>Asynchronous state has not been verified.</summary>
    public const int SB_MESSAGE_ERROR_DC_ASYNC_STATE_UNVERIFIED = 	8233;
    /// <summary>State storage is not set.</summary>
    public const int SB_MESSAGE_ERROR_DC_NO_STATE_STORAGE = 	8234;
    /// <summary>Stream could not be created to hold state.</summary>
    public const int SB_MESSAGE_ERROR_DC_FAILED_TO_CREATE_STREAM = 	8235;
    /// <summary>Presigned data are not known.</summary>
    public const int SB_MESSAGE_ERROR_DC_NO_PRESIGNED_DATA = 	8236;
    /// <summary>Invalid encryption cipher mode is specified.</summary>
    public const int SB_MESSAGE_ERROR_INVALID_ENCRYPTION_CIPHER_MODE = 	8237;
    /// <summary>No OnRemoteDecrypt event handler is set.</summary>
    public const int SB_MESSAGE_ERROR_NO_ONREMOTEDECRYPT_HANDLER = 	8238;
    /// <summary>Attached data are used while detached data must be provided for the operation.</summary>
    public const int SB_MESSAGE_ERROR_DETACHED_EXPECTED = 	8239;
    /// <summary>Setup is inconsistent</summary>
    public const int SB_MESSAGE_ERROR_SETUP_INCONSISTENT = 	8240;
    /// <summary>The buffer contains data in invalid format.</summary>
    public const int SB_CRL_ERROR_INVALID_FORMAT = 	8705;
    /// <summary>CRL Issuer's private key and algorithm parameters do not match.</summary>
    public const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 	8706;
    /// <summary>An error occured while CRL missed issuer parameter.</summary>
    public const int SB_CRL_ERROR_INVALID_ISSUER = 	8707;
    /// <summary>An error occured while CRL was being signed.</summary>
    public const int SB_CRL_ERROR_INVALID_SIGNATURE = 	8708;
    /// <summary>CRL has an unsupported version.</summary>
    public const int SB_CRL_ERROR_UNSUPPORTED_VERSION = 	8709;
    /// <summary>CRL has an unsupported algorithm.</summary>
    public const int SB_CRL_ERROR_UNSUPPORTED_ALGORITHM = 	8710;
    /// <summary>CRL has an invalid certificate.</summary>
    public const int SB_CRL_ERROR_INVALID_CERTIFICATE = 	8711;
    /// <summary>Specified private key is not found for CRL signing.</summary>
    public const int SB_CRL_ERROR_PRIVATE_KEY_NOT_FOUND = 	8714;
    /// <summary>The certificate is not supported.</summary>
    public const int SB_CRL_ERROR_UNSUPPORTED_CERTIFICATE = 	8715;
    /// <summary>An internal error has been occurred.</summary>
    public const int SB_CRL_ERROR_INTERNAL_ERROR = 	8716;
    /// <summary>The buffer is too small.</summary>
    public const int SB_CRL_ERROR_BUFFER_TOO_SMALL = 	8717;
    /// <summary>No CRL is available for validation.</summary>
    public const int SB_CRL_ERROR_NOTHING_TO_VERIFY = 	8718;
    /// <summary>No Signed CRL is available for provided element.</summary>
    public const int SB_CRL_ERROR_NO_SIGNED_CRL_FOUND = 	8719;
    /// <summary>
    /// This ends the CRL block that starts at 8705 (0x2201); 8720 is 0x2210. 8712 and 8713 are not
    /// assigned, so the count of CRL codes cannot be derived from the first and last value.
    /// </summary>
    public const int SB_CRL_ERROR_ABSTRACT_ERROR = 8720;
    /// <summary>Invalid argument</summary>
    public const int SB_AUTHENTICODE_ERROR_INVALID_ARGUMENT = 	9217;
    /// <summary>Operation cancelled</summary>
    public const int SB_AUTHENTICODE_ERROR_CANCELLED = 	9218;
    /// <summary>File is too small</summary>
    public const int SB_AUTHENTICODE_ERROR_FILE_TOO_SMALL = 	9219;
    /// <summary>Invalid executable file</summary>
    public const int SB_AUTHENTICODE_ERROR_INVALID_EXECUTABLE = 	9220;
    /// <summary>File format is invalid</summary>
    public const int SB_AUTHENTICODE_ERROR_INVALID_PE_FORMAT = 	9221;
    /// <summary>No Authenticode signatures available</summary>
    public const int SB_AUTHENTICODE_ERROR_NO_SIGNATURES = 	9222;
    /// <summary>Authenticode signature is corrupted</summary>
    public const int SB_AUTHENTICODE_ERROR_SIGNATURE_CORRUPTED = 	9223;
    /// <summary>API has not been initialized yet</summary>
    public const int SB_AUTHENTICODE_ERROR_FILE_NOT_OPEN = 	9224;
    /// <summary>New signature must be added to the end of input file</summary>
    public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_LAST = 	9225;
    /// <summary>Signature already has a timestamp associated with it</summary>
    public const int SB_AUTHENTICODE_ERROR_SIGNATURE_TIMESTAMPED = 	9226;
    /// <summary>Unable to timestamp specified Authenticode signature</summary>
    public const int SB_AUTHENTICODE_ERROR_CANNOT_TIMESTAMP = 	9227;
    /// <summary>Specified PKCS#9 timestamp is invalid</summary>
    public const int SB_AUTHENTICODE_ERROR_INVALID_TIMESTAMP = 	9228;
    /// <summary>No pending PKCS#9 timestamp was found</summary>
    public const int SB_AUTHENTICODE_ERROR_NO_PENDING_TIMESTAMP = 	9229;
    /// <summary>Generic PE signature type is not supported</summary>
    public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_SUPPORTED = 	9230;
    /// <summary>No signing certificate was provided</summary>
    public const int SB_CADES_ERROR_NO_SIGNING_CERT = 	9473;
    /// <summary>No signature to verify</summary>
    public const int SB_CADES_ERROR_NO_SIGNATURE = 	9474;
    /// <summary>Signature seems to be invalid</summary>
    public const int SB_CADES_ERROR_SIGNATURE_INVALID = 	9475;
    /// <summary>PKCS#9 values of timestamp indicate that it is invalid</summary>
    public const int SB_CADES_ERROR_NO_TSA_DETAILS = 	9476;
    /// <summary>Attempt to modify timestamped content</summary>
    public const int SB_CADES_ERROR_CANT_MODIFIED_TIMESTAMPED_CONTENT = 	9477;
    /// <summary>Supplied timestamp doesn't match signature source</summary>
    public const int SB_CADES_ERROR_TIMESTAMP_DOESNT_MATCH_SOURCE = 	9478;
    /// <summary>The values of validation parameters could not be validated</summary>
    public const int SB_CADES_ERROR_VALIDATION_INFO_INCOMPLETE = 	9479;
    /// <summary>A C-Level signature must contain a signature timestamp</summary>
    public const int SB_CADES_ERROR_C_MUST_CONTAIN_SIG_TIMESTAMP = 	9480;
    /// <summary>Signature is in an inconsistent state</summary>
    public const int SB_CADES_ERROR_BAD_SIGNATURE_STATE = 	9481;
    /// <summary>The upgrade of signature format cannot be performed (signature is formed by customer)</summary>
    public const int SB_CADES_ERROR_CANT_UPGRADE_SIGNATURE_LEVEL = 	9482;
    /// <summary>The upgrade of signature format to the same level</summary>
    public const int SB_CADES_ERROR_CANT_UPGRADE_TO_SAME_LEVEL = 	9483;
    /// <summary>The timestamp is not an archival timestamp and cannot be used</summary>
    public const int SB_CADES_ERROR_ONLY_ARCHIVAL_TIMESTAMP_ALLOWED = 	9484;
    /// <summary>Challenge parameter was empty</summary>
    public const int SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE = 	47697;
    /// <summary>Challenge parameter was invalid</summary>
    public const int SB_SASL_CRAM_ERROR_INVALID_CHALLENGE = 	47698;
    /// <summary>Challenge parameter was invalid</summary>
    public const int SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE = 	47699;
    /// <summary>Required parameter was not specified</summary>
    public const int SB_SASL_DIGEST_ERROR_PARAMETER_NOT_SPECIFIED = 	47701;
    /// <summary>Challenge response was invalid</summary>
    public const int SB_SASL_XOAUTH2_ERROR_UNKNOWN_RESPONSE = 	47702;
    /// <summary>Authentication failed</summary>
    public const int SB_SASL_XOAUTH2_ERROR_AUTHENTICATION_FAILED = 	47703;
    /// <summary>Server-sent parameter was invalid</summary>
    public const int SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER = 	47704;
    /// <summary>Server-sent signature was invalid</summary>
    public const int SB_SASL_SCRAM_ERROR_INVALID_SERVER_SIGNATURE = 	47705;
    /// <summary>Mechanism is not allowed</summary>
    public const int SB_SASL_ERROR_INVALID_MECHANISM = 	47706;
    /// <summary>Priority string is invalid</summary>
    public const int SB_SASL_ERROR_INVALID_PRIORITY = 	47707;
    /// <summary>Custom request string is invalid</summary>
    public const int SB_SASL_ERROR_INVALID_CUSTOM_REQUEST = 	47708;
    /// <summary>The connection attempt has been cancelled in by user request.</summary>
    public const int SB_SSL_ERROR_CONNECTION_CANCELLED_BY_USER = 	73729;
    /// <summary>Connect operation timed out.</summary>
    public const int SB_SSL_ERROR_TIMEOUT = 	73730;
    /// <summary>MAC algorithm is not supported by the current version of the protocol.</summary>
    public const int SB_SSL_ERROR_UNSUPPORTED_MAC_ALGORITHM = 	73731;
    /// <summary>Key exchange parameter computation error.</summary>
    public const int SB_SSL_ERROR_CLIENT_KEX_COMPUTATION_ERROR = 	73732;
    /// <summary>Message decompression failed.</summary>
    public const int SB_SSL_ERROR_COMPRESSION_ERROR = 	73733;
    /// <summary>Cryptography subsystem not initialized.</summary>
    public const int SB_SSL_ERROR_CRYPTO_NOT_INITIALIZED = 	73734;
    /// <summary>Cannot perform a private key operation.</summary>
    public const int SB_SSL_ERROR_PRIVATE_KEY_OPERATION_FAILED = 	73735;
    /// <summary>The remote party has sent an unsupported TLS version number.</summary>
    public const int SB_SSL_ERROR_UNSUPPORTED_VERSION_COMBO = 	73736;
    /// <summary>Exchange for sign/verify operation failed.</summary>
    public const int SB_SSL_ERROR_KEX_EXCHANGE_SIGNVER_FAILED = 	73737;
    /// <summary>Parsing error with key exchange.</summary>
    public const int SB_SSL_ERROR_KEX_EXCHANGE_PARSE_ERROR = 	73738;
    /// <summary>SSL connection is not active.</summary>
    public const int SB_SSL_ERROR_NOT_ACTIVE = 	73739;
    /// <summary>No certificate validation handler is set.</summary>
    public const int SB_SSL_ERROR_NO_CERT_VALIDATION_HANDLER = 	73740;
    /// <summary>Unsupported client certificate index supplied.</summary>
    public const int SB_SSL_ERROR_UNSUPPORTED_RSP_CERTINDEX = 	73741;
    /// <summary>Remote signing failed.</summary>
    public const int SB_SSL_ERROR_REMOTE_SIGNING_FAILED = 	73742;
    /// <summary>One or more of the passed groups were unknown or unsupported.</summary>
    public const int SB_SSL_ERROR_GROUP_UNSUPPORTED = 	73743;
    /// <summary>All of the passed groups were disabled in the component settings.</summary>
    public const int SB_SSL_ERROR_GROUP_DISABLED = 	73744;
    /// <summary>Remote operation failed.</summary>
    public const int SB_SSL_ERROR_REMOTE_DECRYPTION_FAILED = 	73745;
    /// <summary>An inappropriate message has been received</summary>
    public const int SB_SSL_ERROR_UNEXPECTED_MESSAGE = 	75777;
    /// <summary>Incorrect MAC has been received with the current protected data block</summary>
    public const int SB_SSL_ERROR_BAD_RECORD_MAC = 	75778;
    /// <summary>Data block decryption failed</summary>
    public const int SB_SSL_ERROR_DECRYPTION_FAILED = 	75779;
    /// <summary>Protected data record length exceeds the maximum permitted size</summary>
    public const int SB_SSL_ERROR_RECORD_OVERFLOW = 	75780;
    /// <summary>Messages decompression failed</summary>
    public const int SB_SSL_ERROR_DECOMPRESSION_FAILURE = 	75781;
    /// <summary>Locally requested security requirements could not be respected by the other party (e.g. key exchange when no acceptable parameters can be negotiated)</summary>
    public const int SB_SSL_ERROR_HANDSHAKE_FAILURE = 	75782;
    /// <summary>No certificate is available</summary>
    public const int SB_SSL_ERROR_NO_CERTIFICATE = 	75783;
    /// <summary>A received certificate is corrupt or invalid</summary>
    public const int SB_SSL_ERROR_BAD_CERTIFICATE = 	75784;
    /// <summary>Unsupported certificate content or policy has been received</summary>
    public const int SB_SSL_ERROR_UNSUPPORTED_CERTIFICATE = 	75785;
    /// <summary>A certificate has been revoked</summary>
    public const int SB_SSL_ERROR_CERTIFICATE_REVOKED = 	75786;
    /// <summary>A certificate has expired</summary>
    public const int SB_SSL_ERROR_CERTIFICATE_EXPIRED = 	75787;
    /// <summary>A certificate has been rejected for an unknown reason</summary>
    public const int SB_SSL_ERROR_CERTIFICATE_UNKNOWN = 	75788;
    /// <summary>A value within a received message is out of range or inconsistent with other values.</summary>
    public const int SB_SSL_ERROR_ILLEGAL_PARAMETER = 	75789;
    /// <summary>A received certificate contains an unrecognized certificate authority, or a required authority certificate could not be located</summary>
    public const int SB_SSL_ERROR_UNKNOWN_CA = 	75790;
    /// <summary>An action is not allowed</summary>
    public const int SB_SSL_ERROR_ACCESS_DENIED = 	75791;
    /// <summary>Message could not be decoded</summary>
    public const int SB_SSL_ERROR_DECODE_ERROR = 	75792;
    /// <summary>An error has been discovered in a handshake cryptographic operation, including message signature or finished message verification</summary>
    public const int SB_SSL_ERROR_DECRYPT_ERROR = 	75793;
    /// <summary>Negotiation is not possible within the implemented cryptography restrictions</summary>
    public const int SB_SSL_ERROR_EXPORT_RESTRICTION = 	75794;
    /// <summary>Requested protocol version is not supported</summary>
    public const int SB_SSL_ERROR_PROTOCOL_VERSION = 	75795;
    /// <summary>The negotiation fails because the server requires ciphers more secure than those supported by the client</summary>
    public const int SB_SSL_ERROR_INSUFFICIENT_SECURITY = 	75796;
    /// <summary>A problem not related to the protocol itself occurred</summary>
    public const int SB_SSL_ERROR_INTERNAL_ERROR = 	75797;
    /// <summary>User cancelled handshake</summary>
    public const int SB_SSL_ERROR_USER_CANCELED = 	75798;
    /// <summary>Request for protocol renegotiation, but it is refused because it is not allowed</summary>
    public const int SB_SSL_ERROR_NO_RENEGOTIATION = 	75799;
    /// <summary>Peace closure</summary>
    public const int SB_SSL_ERROR_CLOSE_NOTIFY = 	75800;
    /// <summary>Unknown protocol error</summary>
    public const int SB_SSL_ERROR_UNKNOWN_PROTOCOL_ERROR = 	75801;
    /// <summary>Server has received a ClientHello message with a known extension type, and the value sent is incorrect or inappropriate for the client (e.g. because it is intended for a different message type).</summary>
    public const int SB_SSL_ERROR_UNSUPPORTED_EXTENSION = 	75802;
    /// <summary>The TLS version of the client is rejected because an associated cipher suite is unavailable at the time of the final version test.</summary>
    public const int SB_SSL_ERROR_NO_SHARED_CIPHER = 	75803;
    /// <summary>The client has sent TLS_FALLBACK_SCSV and the server detects a fallback attack because it supports a higher version.</summary>
    public const int SB_SSL_ERROR_INAPPROPRIATE_FALLBACK = 	75804;
    /// <summary>No PSK supplied</summary>
    public const int SB_SSL_ERROR_UNKNOWN_PSK_IDENTITY = 	75805;
    /// <summary>The server is unable to retrieve an URL-provided certificate for a client</summary>
    public const int SB_SSL_ERROR_CERTIFICATE_UNOBTAINABLE = 	75806;
    /// <summary>No server could be found with a name provided via SNI</summary>
    public const int SB_SSL_ERROR_UNRECOGNIZED_NAME = 	75807;
    /// <summary>A response to status_request message with the type ocsp is not as expected.</summary>
    public const int SB_SSL_ERROR_BAD_CERTIFICATE_STATUS_RESPONSE = 	75808;
    /// <summary>A retrieved certificate does not match its hash specified in client certificate URL.</summary>
    public const int SB_SSL_ERROR_BAD_CERTIFICATE_HASH_VALUE = 	75809;
    /// <summary>A mandatory extension is missing from ClientHello.</summary>
    public const int SB_SSL_ERROR_MISSING_EXTENSION = 	75810;
    /// <summary>Client must provide certificate information.</summary>
    public const int SB_SSL_ERROR_CERTIFICATE_REQUIRED = 	75811;
    /// <summary>Failed to negotiate an application protocol required to proceed.</summary>
    public const int SB_SSL_ERROR_NO_APPLICATION_PROTOCOL = 	75812;
    /// <summary>No certificates are available in a request.</summary>
    public const int SB_OCSP_ERROR_NO_CERTIFICATES = 	79873;
    /// <summary>No Issuer certificates are available in a request.</summary>
    public const int SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES = 	79874;
    /// <summary>Received response is incorrect or perhaps not an OCSP response at all.</summary>
    public const int SB_OCSP_ERROR_WRONG_DATA = 	79875;
    /// <summary>No event handler is set to receive OCSP responses.</summary>
    public const int SB_OCSP_ERROR_NO_EVENT_HANDLER = 	79876;
    /// <summary>No parameters are set in an OCSP request.</summary>
    public const int SB_OCSP_ERROR_NO_PARAMETERS = 	79877;
    /// <summary>Server hasn't send any response to a request.</summary>
    public const int SB_OCSP_ERROR_NO_REPLY = 	79878;
    /// <summary>OCSP service (enabled by a subscriber) has returned a wrong signature.</summary>
    public const int SB_OCSP_ERROR_WRONG_SIGNATURE = 	79879;
    /// <summary>Received response is signed with an unsupported algorithm.</summary>
    public const int SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM = 	79880;
    /// <summary>Received response contains error.</summary>
    public const int SB_OCSP_ERROR_INVALID_RESPONSE = 	79881;
    /// <summary>HTTP connection failed and no response received.</summary>
    public const int SB_OCSP_ERROR_WRONG_HTTP_REPLY = 	79882;
    /// <summary>Format of the TSP message is unrecognized.</summary>
    public const int SB_TSP_ERROR_UNRECOGNIZED_FORMAT = 	81921;
    /// <summary>Data size exceeds the limit allowed by that TSA.</summary>
    public const int SB_TSP_ERROR_DATA_TOO_LONG = 	81922;
    /// <summary>The server does not support the requested service.</summary>
    public const int SB_TSP_ERROR_UNSUPPORTED_REPLY = 	81923;
    /// <summary>The server experienced an error and could not respond appropriately.</summary>
    public const int SB_TSP_ERROR_GENERAL_ERROR = 	81924;
    /// <summary>The server rejected the received request.</summary>
    public const int SB_TSP_ERROR_REQUEST_REJECTED = 	81925;
    /// <summary>Timestamp request has been aborted.</summary>
    public const int SB_TSP_ERROR_ABORTED = 	83969;
    /// <summary>TSP server hasn't send any response to a request.</summary>
    public const int SB_TSP_ERROR_NO_REPLY = 	83970;
    /// <summary>No parameters are set in a TSP request.</summary>
    public const int SB_TSP_ERROR_NO_PARAMETERS = 	83971;
    /// <summary>No certificate is available in a response.</summary>
    public const int SB_TSP_ERROR_NO_CERTIFICATES = 	83972;
    /// <summary>Received response is incorrect or perhaps not a TSP response at all.</summary>
    public const int SB_TSP_ERROR_WRONG_DATA = 	83973;
    /// <summary>Imprint of the timestamp received from the server does not match the requested data imprint.</summary>
    public const int SB_TSP_ERROR_WRONG_IMPRINT = 	83974;
    /// <summary>The timestamp received from the server does not have a nonce specified by the client.</summary>
    public const int SB_TSP_ERROR_WRONG_NONCE = 	83975;
    /// <summary>ESSCertID verification failed with a presence of certificates that are not were expected by a client.</summary>
    public const int SB_TSP_ERROR_UNEXPECTED_CERTIFICATES = 	83976;
    /// <summary>IMAP component is not connected.</summary>
    public const int SB_IMAP_ERROR_NOT_CONNECTED = 	92161;
    /// <summary>IMAP component is already connected.</summary>
    public const int SB_IMAP_ERROR_ALREADY_CONNECTED = 	92162;
    /// <summary>Host address is not set.</summary>
    public const int SB_IMAP_ERROR_NO_ADDRESS = 	92163;
    /// <summary>Server has not sent a response to the client request</summary>
    public const int SB_IMAP_ERROR_NO_REPLY = 	92166;
    /// <summary>Server has sent a reply that has wrong format.</summary>
    public const int SB_IMAP_ERROR_BAD_REPLY = 	92167;
    /// <summary>Headers are too long.</summary>
    public const int SB_IMAP_ERROR_INVALID_LENGTH = 	92168;
    /// <summary>Headers length is too small.</summary>
    public const int SB_IMAP_ERROR_SMALL_LENGTH = 	92169;
    /// <summary>Line codes which length is more allowed 512 bytes were received.</summary>
    public const int SB_IMAP_ERROR_TOO_LONG_LINE = 	92170;
    /// <summary>Component is in invalid state</summary>
    public const int SB_IMAP_ERROR_INVALID_STATE = 	92172;
    /// <summary>Supported authentication mechanism is not available.</summary>
    public const int SB_IMAP_ERROR_NO_SALS_MECHANISM = 	92173;
    /// <summary>Authorization failed.</summary>
    public const int SB_IMAP_ERROR_AUTHORIZATION_FAILED = 	92174;
    /// <summary>The attempt to initialize the Winsock failed.</summary>
    public const int SB_SOCKET_ERROR_WINSOCK_INIT_FAILED = 	96257;
    /// <summary>The operation requested is not valid in the current socket state.</summary>
    public const int SB_SOCKET_ERROR_WRONG_SOCKET_STATE = 	96258;
    /// <summary>The specified handle is not the handle of a socket.</summary>
    public const int SB_SOCKET_ERROR_NOT_A_SOCKET = 	96259;
    /// <summary>The specified address is not a valid address for this socket.</summary>
    public const int SB_SOCKET_ERROR_INVALID_ADDRESS = 	96260;
    /// <summary>The socket is no longer valid for this socket.</summary>
    public const int SB_SOCKET_ERROR_ACCEPT_FAILED = 	96261;
    /// <summary>The address family requested is not supported.</summary>
    public const int SB_SOCKET_ERROR_ADDRESS_FAMILY_MISMATCH = 	96262;
    /// <summary>The socket type requested is not supported by the specified address family.</summary>
    public const int SB_SOCKET_ERROR_INVALID_SOCKET_TYPE = 	96263;
    /// <summary>Negotiation with the SOCKS proxy failed.</summary>
    public const int SB_SOCKET_ERROR_SOCKS_NEGOTIATION_FAILED = 	96264;
    /// <summary>An error occurred while trying to be authenticated on SOCKS proxy.</summary>
    public const int SB_SOCKET_ERROR_SOCKS_AUTH_FAILED = 	96265;
    /// <summary>An error occurred while trying to resolve destination host address through SOCKS proxy.</summary>
    public const int SB_SOCKET_ERROR_SOCKS_FAILED_TO_RESOLVE_DESTINATION_ADDRESS = 	96266;
    /// <summary>An internal socket error occurred on DoH/DoT server which is inaccessible by a certificate.</summary>
    public const int SB_SOCKET_ERROR_DNS_SECURITY_FAILURE = 	96267;
    /// <summary>An internal socket error occurred on DoH/DoT or static server inaccessible by a timeout.</summary>
    public const int SB_SOCKET_ERROR_DNS_TIMEOUT = 	96268;
    /// <summary>An error occurred while sending CONNECT method or is not supported by the proxy server.</summary>
    public const int SB_SOCKET_ERROR_WEBTUNNEL_NEGOTIATION_FAILED = 	96269;
    /// <summary>Timeout expired on a blocking socket.</summary>
    public const int SB_SOCKET_ERROR_TIMEOUT = 	96270;
    /// <summary>A proxy header received from a proxy server doesn't exist.</summary>
    public const int SB_SOCKET_ERROR_NO_PROXY_HEADER = 	96271;
    /// <summary>A proxy header received from a proxy server has an unexpected format.</summary>
    public const int SB_SOCKET_ERROR_WRONG_PROXY_HEADER = 	96272;
    /// <summary>An error occurred trying to bind a socket.</summary>
    public const int SB_SOCKET_ERROR_BIND_FAILED = 	96274;
    /// <summary>Incorrectly formatted static rule has been passed as a static DNS rule.</summary>
    public const int SB_SOCKET_ERROR_INVALID_STATIC_DNS_RULES = 	96275;
    /// <summary>A listen call failed.</summary>
    public const int SB_SOCKET_ERROR_LISTEN_FAILED = 	96276;
    /// <summary>Connection closed gracefully.</summary>
    public const int SB_SOCKET_ERROR_CLOSED_GRACEFULLY = 	96277;
    /// <summary>Connection attempt failed even after authentication.</summary>
    public const int SB_HTTP_ERROR_CONNECT_FAILED = 	100353;
    /// <summary>The request was not completed yet.</summary>
    public const int SB_HTTP_ERROR_REQUEST_NOT_COMPLETED = 	100354;
    /// <summary>Request has an unknown protocol in URL.</summary>
    public const int SB_HTTP_ERROR_INVALID_PROTOCOL_IN_URI = 	100355;
    /// <summary>Error with date time parsing</summary>
    public const int SB_HTTP_ERROR_DATETIME_PARSING_ERROR = 	100356;
    /// <summary>Data compression failed.</summary>
    public const int SB_HTTP_ERROR_COMPRESSION_ERROR = 	100357;
    /// <summary>User authentication failed.</summary>
    public const int SB_HTTP_ERROR_AUTH_FAILURE = 	100358;
    /// <summary>HTTP response could not be parsed.</summary>
    public const int SB_HTTP_ERROR_CANT_PARSE_RESPONSE = 	100359;
    /// <summary>HTTP request could not be parsed.</summary>
    public const int SB_HTTP_ERROR_CANT_PARSE_REQUEST = 	100360;
    /// <summary>Unknown Transfer-Encoding is used</summary>
    public const int SB_HTTP_ERROR_UNKNOWN_TRANSFER_ENCODING = 	100361;
    /// <summary>Data received cannot be decoded with the Transfer-Encoding used</summary>
    public const int SB_HTTP_ERROR_TRANSFER_DECODING = 	100362;
    /// <summary>Connection was lost unexpectedly</summary>
    public const int SB_HTTP_ERROR_CONNECT_LOST_UNEXPECTEDLY = 	100363;
    /// <summary>Token is expired.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_EXPIRED_TOKEN = 	100364;
    /// <summary>No token was provided.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_EMPTY_TOKEN = 	100365;
    /// <summary>Added signing keys are required to validate the token</summary>
    public const int SB_HTTP_ERROR_OAUTH2_NO_JW_KEYS = 	100366;
    /// <summary>The token validation has failed</summary>
    public const int SB_HTTP_ERROR_OAUTH2_JWT_TOKEN_VALIDATION_FAILED = 	100367;
    /// <summary>JWT payload could not be parsed.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_JWT_PAYLOAD_PARSING_FAILED = 	100368;
    /// <summary>Token does not contain user login data.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_NO_USERNAME_IN_TOKEN = 	100369;
    /// <summary>Unexpected OAuth2 error.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_UNEXPECTED = 	100370;
    /// <summary>Specified introspection parameters are invalid.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_INVALID_INTROSPECTION_PARAMS = 	100371;
    /// <summary>The interprocess communication with the identity provider has failed.</summary>
    public const int SB_HTTP_ERROR_OAUTH2_INTROSPECTION_FAILURE = 	100372;
    /// <summary>Invalid response received from Authorization server</summary>
    public const int SB_HTTP_ERROR_OAUTH2_INVALID_INTROSPECTION_STATUS = 	100373;
    /// <summary>Invalid response received from Authorization server</summary>
    public const int SB_HTTP_ERROR_OAUTH2_INVALID_INTROSPECTION_RESPONSE = 	100374;
    /// <summary>Component is not connected.</summary>
    public const int SB_POP3_ERROR_NOT_CONNECTED = 	108545;
    /// <summary>Component is already connected.</summary>
    public const int SB_POP3_ERROR_ALREADY_CONNECTED = 	108546;
    /// <summary>Component is in invalid state</summary>
    public const int SB_POP3_ERROR_INVALID_STATE = 	108547;
    /// <summary>Headers are too long.</summary>
    public const int SB_POP3_ERROR_INVALID_LENGTH = 	108548;
    /// <summary>Headers are too short.</summary>
    public const int SB_POP3_ERROR_SMALL_LENGTH = 	108549;
    /// <summary>Server host address is not set.</summary>
    public const int SB_POP3_ERROR_NO_ADDRESS = 	108550;
    /// <summary>Server has sent an empty reply.</summary>
    public const int SB_POP3_ERROR_EMPTY_REPLY = 	108551;
    /// <summary>Response has an invalid format.</summary>
    public const int SB_POP3_ERROR_INVALID_REPLY = 	108552;
    /// <summary>No enough buffer space to parse data properly.</summary>
    public const int SB_POP3_ERROR_INSUFFICIENT_BUFFER = 	108553;
    /// <summary>Long line found in contents.</summary>
    public const int SB_POP3_ERROR_TOO_LONG_LINE = 	108554;
    /// <summary>Authorization failed.</summary>
    public const int SB_POP3_ERROR_AUTHORIZATION_FAILED = 	108555;
    /// <summary>Failed to retrieve message from the server.</summary>
    public const int SB_POP3_ERROR_MESSAGE_FAILED = 	108556;
    /// <summary>Failed to delete message from the mailbox</summary>
    public const int SB_POP3_ERROR_DELETE_FAILED = 	108557;
    /// <summary>Failed to retrieved the mailbox information.</summary>
    public const int SB_POP3_ERROR_MAILBOX_INFO_FAILED = 	108558;
    /// <summary>Failed to get supported capabilities.</summary>
    public const int SB_POP3_ERROR_CAPABILITIES_FAILED = 	108559;
    /// <summary>Failure in session establishing.</summary>
    public const int SB_POP3_ERROR_SSL_SESSION_FAILURE = 	108560;
    /// <summary>Failed to get message identifier.</summary>
    public const int SB_POP3_ERROR_ID_INFO_FAILED = 	108561;
    /// <summary>Failed to get all message identifiers.</summary>
    public const int SB_POP3_ERROR_ALLID_INFO_FAILED = 	108562;
    /// <summary>Failed to get message headers.</summary>
    public const int SB_POP3_ERROR_TOP_INFO_FAILED = 	108563;
    /// <summary>Component has failed to get information about mail messages</summary>
    public const int SB_POP3_ERROR_LIST_INFO_FAILED = 	108565;
    /// <summary>Connection hung up.</summary>
    public const int SB_FTPS_ERROR_CONTROL_CHANNEL_HANGUP = 	114689;
    /// <summary>Server didn't respond with any data on the control channel.</summary>
    public const int SB_FTPS_ERROR_CONTROL_CHANNEL_NO_DATA = 	114690;
    /// <summary>The reply with unaccepted response code code was received.</summary>
    public const int SB_FTPS_ERROR_UNACCEPTED_REPLY_CODE = 	115713;
    /// <summary>Reply with unexpected format was received.</summary>
    public const int SB_FTPS_ERROR_INVALID_REPLY = 	115714;
    /// <summary>The SourceName property does not specify a file.</summary>
    public const int SB_FTPS_ERROR_LOCAL_SOURCE_NOT_FILE = 	116737;
    /// <summary>The TargetName property does not specify a file.</summary>
    public const int SB_FTPS_ERROR_LOCAL_TARGET_NOT_FILE = 	116738;
    /// <summary>The ResumeOffset property value is larger than the local file size.</summary>
    public const int SB_FTPS_ERROR_RESUME_OFFSET_TOO_LARGE = 	116739;
    /// <summary>The remote file do not meets the operation criteria</summary>
    public const int SB_FTPS_ERROR_OPERATION_CRITERIA_NOT_MET = 	116740;
    /// <summary>Timestamp settings are not set.</summary>
    public const int SB_FTPS_ERROR_TIMES_NOT_SET = 	116741;
    /// <summary>Specified offset value is incorrect.</summary>
    public const int SB_SFTP_ERROR_OFFSET_TOO_LARGE = 	120833;
    /// <summary>Description must be specified to configure a time property.</summary>
    public const int SB_SFTP_ERROR_TIMES_NOT_SET = 	120834;
    /// <summary>The SourceName property does not specify a file.</summary>
    public const int SB_SFTP_ERROR_LOCAL_SOURCE_NOT_FILE = 	120835;
    /// <summary>The TargetName property does not specify a file.</summary>
    public const int SB_SFTP_ERROR_LOCAL_TARGET_NOT_FILE = 	120836;
    /// <summary>The remote file does not meet the operation's criteria</summary>
    public const int SB_SFTP_ERROR_OPERATION_CRITERIA_NOT_MET = 	120837;
    /// <summary>Operation has been interrupted by user.</summary>
    public const int SB_SFTP_ERROR_INTERRUPTED_BY_USER = 	120838;
    /// <summary>Error opening an internal data channel.</summary>
    public const int SB_SFTP_ERROR_SECONDARY_CHANNEL_ERROR = 	120839;
    /// <summary>The component doesn't have crypto algorithm implemented.</summary>
    public const int SB_SFTP_ERROR_UNSUPPORTED_ALGORITHM = 	120840;
    /// <summary>Unsupported version of protocol is used.</summary>
    public const int SB_SFTP_ERROR_UNSUPPORTED_VERSION = 	120841;
    /// <summary>Packet is invalid or has invalid format.</summary>
    public const int SB_SFTP_ERROR_INVALID_PACKET = 	120842;
    /// <summary>An error occured while connecting to a socket.</summary>
    public const int SB_SFTP_ERROR_TUNNEL_ERROR = 	120843;
    /// <summary>Connection is closed.</summary>
    public const int SB_SFTP_ERROR_CONNECTION_CLOSED = 	120844;
    /// <summary>The requested action is not supported.</summary>
    public const int SB_SFTP_ERROR_UNSUPPORTED_ACTION = 	120845;
    /// <summary>Binary packet is expected.</summary>
    public const int SB_SFTP_ERROR_NOT_A_TEXT_HANDLE = 	120846;
    /// <summary>Operation cancelled by user.</summary>
    public const int SB_SFTP_ERROR_CANCELLED_BY_USER = 	120847;
    /// <summary>This operation is not allowed in current component mode.</summary>
    public const int SB_SFTP_ERROR_WRONG_MODE = 	120848;
    /// <summary>SSH connection must be established first.</summary>
    public const int SB_SFTP_ERROR_NOT_CONNECTED = 	120849;
    /// <summary>Asynchronous state is incorrect.</summary>
    public const int SB_DC_ERROR_BAD_ASYNC_STATE = 	131073;
    /// <summary>Remote signing server has reported an error.</summary>
    public const int SB_DC_ERROR_REMOTE_ERROR = 	131075;
    /// <summary>Request is ubribemexated and was rejected by the server.</summary>
    public const int SB_DC_ERROR_REQUEST_UBRIBEMEXATED = 	131077;
    /// <summary>A signing certificate must be supplied in order to sign.</summary>
    public const int SB_DC_ERROR_NO_SIGNING_CERT = 	131078;
    /// <summary>Signing certificate is incorrect</summary>
    public const int SB_DC_ERROR_INVALID_SIGNING_CERT = 	131079;
    /// <summary>Remote sign operation has been failed</summary>
    public const int SB_DC_ERROR_REMOTE_SIGN_FAILED = 	131080;
    /// <summary>Requested storage feature is not implemented.</summary>
    public const int SB_DC_ERROR_STORAGE_FEATURE_NOT_IMPLEMENTED = 	131137;
    /// <summary>Temporary file name could not be defined.</summary>
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_PICK_RANDOM_NAME = 	131138;
    /// <summary>Temporary storage could not be created.</summary>
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_CREATE_TEMP_STREAM = 	131139;
    /// <summary>Temporary file has disappeared.</summary>
    public const int SB_DC_ERROR_STORAGE_BAD_TEMP_STREAM = 	131140;
    /// <summary>Could not rename temporary file.</summary>
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_RENAME_FILE = 	131141;
    /// <summary>Specified file already exists.</summary>
    public const int SB_DC_ERROR_STORAGE_FILE_ALREADY_EXISTS = 	131142;
    /// <summary>Could not delete target file.</summary>
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_DELETE_FILE = 	131143;
    /// <summary>Specified file does not exist.</summary>
    public const int SB_DC_ERROR_STORAGE_FILE_NOT_FOUND = 	131144;
    /// <summary>Specified state file could not be opened.</summary>
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE = 	131145;
    /// <summary>SMTP server reply is invalid.</summary>
    public const int SB_SMTP_ERROR_INVALID_REPLY = 	169985;
    /// <summary>User login is a valid email address without a domain specification.</summary>
    public const int SB_SMTP_ERROR_NO_DOMAIN_FOR_LOGIN = 	169986;
    /// <summary>An attempt to access a blocked element of the arrays.</summary>
    public const int SB_SMTP_ERROR_INVALID_PARAMETER = 	169987;
    /// <summary>There is no supported authentication mechanism.</summary>
    public const int SB_SMTP_ERROR_NO_APPLICABLE_SASL_MECH = 	169988;
    /// <summary>Failed to authenticate.</summary>
    public const int SB_SMTP_ERROR_AUTH_FAILED = 	169989;
    /// <summary>No authentication methods are supported by a server.</summary>
    public const int SB_SMTP_ERROR_NO_AUTHENTICATION = 	169990;
    /// <summary>Unexpected http code received.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_HTTP_CODE = 	174081;
    /// <summary>Response format is invalid.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_RESPONSE_FORMAT = 	174082;
    /// <summary>Incorrect state parameter.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_STATE_PARAMETER = 	174083;
    /// <summary>There is no refresh token.</summary>
    public const int SB_OAUTH2_ERROR_NO_REFRESH_TOKEN = 	174085;
    /// <summary>Invalid parameter.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_PARAMETER = 	174086;
    /// <summary>Response missed required header.</summary>
    public const int SB_OAUTH2_ERROR_INVALID_HTTP_HEADER = 	174087;
    /// <summary>An errors occured during socket operation.</summary>
    public const int SB_OAUTH2_ERROR_SOCKET_ERROR = 	174088;
    /// <summary>XML from remote server is invalid and could not be parsed.</summary>
    public const int SB_WEBDAV_ERROR_INVALID_XML = 	178177;
    /// <summary>XML from WebDAVLocks server is invalid and could not be parsed.</summary>
    public const int SB_WEBDAV_ERROR_INVALID_LOCKS_XML = 	178178;
    /// <summary>Internal WebDAV component error.</summary>
    public const int SB_WEBDAV_ERROR_INTERNAL = 	178179;
    /// <summary>A collection is expected.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_COLLECTION_EXPECTED = 	178433;
    /// <summary>A document is expected.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_DOCUMENT_EXPECTED = 	178434;
    /// <summary>Unexpected status code received with the response.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_STATUSCODE = 	178436;
    /// <summary>Document size is not available.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_NO_FILESIZE = 	178437;
    /// <summary>Specified offset is bigger than document size.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_OFFSET_TOO_LARGE = 	178438;
    /// <summary>Server has reported a precondition failure.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_PRECONDITION_FAILED = 	178439;
    /// <summary>Some ACL entries are protected or coming from inheritance; they must be included in an ACL/SetAccessControl operation.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_PROTECTED_OR_INHERITED_ACE = 	178440;
    /// <summary>The server has reported an error with the request.</summary>
    public const int SB_WEBDAV_CLIENT_ERROR_HTTP_ERROR = 	178441;
    /// <summary>Depth header has incorrect value.</summary>
    public const int SB_WEBDAV_SERVER_ERROR_INVALID_DEPTH = 	178689;
    /// <summary>Scope header has incorrect value.</summary>
    public const int SB_WEBDAV_SERVER_ERROR_INVALID_SCOPE = 	178690;
    /// <summary>Timeout header has incorrect value.</summary>
    public const int SB_WEBDAV_SERVER_ERROR_INVALID_TIMEOUT = 	178691;
    /// <summary>Precondition header failed (e.g. If-Match, If-None-Match headers are not satisfied by a resource)</summary>
    public const int SB_WEBDAV_SERVER_ERROR_PRECONDITION_FAILED = 	178692;
    /// <summary>Resource exists or is protected by an external lock, method is not allowed.</summary>
    public const int SB_WEBDAV_SERVER_ERROR_RESOUCE_EXISTS_OR_PROTECTED = 	178693;
    /// <summary>File system error has occurred</summary>
    public const int SB_WEBDAV_SERVER_ERROR_FILESYSTEM = 	178694;
    /// <summary>The object that needs to be cloned was not defined or is not valid.</summary>
    public const int SB_PDF_ERROR_CLONE_OBJECT_FAILED = 	720897;
    /// <summary>This error occurs in case of errors in PDF stream data.</summary>
    public const int SB_PDF_ERROR_INVALID_STREAM_DATA = 	720898;
    /// <summary>This error occurs in case of errors in PDF stream dictionary. This can arise if stream dictionary is invalid or if one or several Filters are not supported by the PDF component.</summary>
    public const int SB_PDF_ERROR_INVALID_STREAM_DICTIONARY = 	720899;
    /// <summary>A reference contains invalid syntax.</summary>
    public const int SB_PDF_ERROR_INVALID_REFERENCE = 	720900;
    /// <summary>This error occurs in case of errors in PDF cross reference table. This can arise if cross reference data are broken or if information about some objects is not available.</summary>
    public const int SB_PDF_ERROR_INVALID_REFERENCE_TABLE = 	720901;
    /// <summary>An indirect object is invalid, or an indirect object cannot be read on the expected position.</summary>
    public const int SB_PDF_ERROR_INVALID_INDIRECT_OBJECT = 	720902;
    /// <summary>This error occurs in case of errors in PDF object streams. This can arise if object stream data are broken or if information about some objects contained in such streams is not available.</summary>
    public const int SB_PDF_ERROR_INVALID_OBJECT_STREAM = 	720903;
    /// <summary>This error occurs when object number is negative or generation number is not equal to 0</summary>
    public const int SB_PDF_ERROR_INVALID_OBJECT_OR_GENERATION_NUMBER = 	720904;
    /// <summary>This error occurs when items in the root element are not indirect references.</summary>
    public const int SB_PDF_ERROR_INVALID_ROOT_OBJECT_LIST_ITEM_TYPE = 	720905;
    /// <summary>This error occurs when dictionary for PDF cross reference stream is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_CROSS_REFERENCE_STREAM = 	720906;
    /// <summary>This error occurs when content stream for PDF cross reference stream is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_CROSS_REFERENCE_STREAM_DATA = 	720907;
    /// <summary>This error occurs when passed or read object is not an indirect but we expected an indirect object.</summary>
    public const int SB_PDF_ERROR_INDIRECT_OBJECT_EXPECTED = 	720908;
    /// <summary>This error occurs when passed or read object is invalid.</summary>
    public const int SB_PDF_ERROR_BAD_OBJECT = 	720909;
    /// <summary>This error occurs in case of errors in PDF trailer dictionary. This can arise if trailer data are broken.</summary>
    public const int SB_PDF_ERROR_BAD_TRAILER = 	720910;
    /// <summary>File contains insufficient or invalid data. This may also be raised in case of unexpected end of line if wrong or no whitespaces are found.</summary>
    public const int SB_PDF_ERROR_UNEXPECTED_EOF = 	720911;
    /// <summary>Invalid whitespace or end-of-line markings, or a character that does not belong to PDF charset is found during file analysis.</summary>
    public const int SB_PDF_ERROR_UNEXPECTED_CHARACTER = 	720912;
    /// <summary>PDF string is invalid.</summary>
    public const int SB_PDF_ERROR_ILLEGAL_STRING = 	720913;
    /// <summary>PDF stream dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_ILLEGAL_STREAM_DICTIONARY = 	720914;
    /// <summary>Unsupported or invalid PDF specification version is set for the document or version is invalid.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_VERSION = 	720915;
    /// <summary>Invalid cross reference entry identifier is used.</summary>
    public const int SB_PDF_ERROR_BAD_CROSS_REFERENCE_ENTRY = 	720916;
    /// <summary>There is cyclic dependency between PDF cross reference streams.</summary>
    public const int SB_PDF_ERROR_CYCLE_CROSS_REFERENCE = 	720917;
    /// <summary>Indirect object is expected while parsing the cross reference table.</summary>
    public const int SB_PDF_ERROR_XREF_TABLE_ERROR_INDIRECT_EXPECTED = 	720918;
    /// <summary>Unsupported field size in the cross-reference stream in /W entry.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_CROSS_REFERENCE_FIELD_SIZE = 	720919;
    /// <summary>Unsupported encoding filter is used.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_ENCODING_FILTER = 	720920;
    /// <summary>Invalid index specified in /Index key of of the cross-reference stream dictionary.</summary>
    public const int SB_PDF_ERROR_CROSS_REFERENCE_STREAM_INVALID_INDEX = 	720921;
    /// <summary>Invalid /W entry in the cross-reference stream dictionary.</summary>
    public const int SB_PDF_ERROR_CROSS_REFERENCE_STREAM_INVALID_W_ENTRY = 	720922;
    /// <summary>Specified object already exists.</summary>
    public const int SB_PDF_ERROR_OBJECT_ALREADY_EXISTS = 	720923;
    /// <summary>Data decompression failed.</summary>
    public const int SB_PDF_ERROR_DECOMPRESSION_FAILED = 	720924;
    /// <summary>Invalid PNG data.</summary>
    public const int SB_PDF_ERROR_INVALID_PNG_DATA = 	720925;
    /// <summary>Unsupported PNG predictor.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_PNG_PREDICTOR = 	720926;
    /// <summary>Unsupported predictor algorithm.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_PREDICTOR_ALGORITHM = 	720927;
    /// <summary>No input document specified.</summary>
    public const int SB_PDF_ERROR_NO_DOCUMENT = 	720966;
    /// <summary>Specified document is not opened.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_NOT_OPENED = 	720967;
    /// <summary>Unsupported or invalid document format, PDF/A conformance type is currently not supported.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_DOCUMENT_FORMAT = 	720968;
    /// <summary>An AcroForm dictionary entry is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_ACRO_FORM_ENTRY = 	720969;
    /// <summary>A root entry of the document is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_ROOT_ENTRY = 	720970;
    /// <summary>A linearization dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_LINEARIZATION_DICTIONARY = 	720971;
    /// <summary>A document ID entry is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_ID = 	720972;
    /// <summary>A document catalog is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_CATALOG = 	720973;
    /// <summary>A document info dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_INFO_DICTIONARY = 	720974;
    /// <summary>A document pages node dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_PAGES_DICTIONARY = 	720975;
    /// <summary>A document requirements dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_REQUIREMENTS_DICTIONARY = 	720976;
    /// <summary>A document names dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_NAMES_DICTIONARY = 	720977;
    /// <summary>A document annotation is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_DOCUMENT_ANNOTATION = 	720978;
    /// <summary>An operation has failed because document is signed and has a LockDocument property enabled which prohibits to change document validation and decryption parameters.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_SIGNED_CANT_CHANGE_VERSION = 	720979;
    /// <summary>An operation has failed because document is opened and document parameters can't be changed.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_OPENED_CANT_CHANGE_PROPERTY = 	720980;
    /// <summary>An operation has failed because an image type is not supported.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_IMAGE_TYPE = 	720981;
    /// <summary>An image has a mask with unsupported type.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_MASK_IMAGE_TYPE = 	720982;
    /// <summary>An unsupported color space type is used to render the page.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_COLOR_SPACE_TYPE = 	720983;
    /// <summary>Attempt to register handler of the same type.</summary>
    public const int SB_PDF_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 	721153;
    /// <summary>This security handler can't serve passed document.</summary>
    public const int SB_PDF_ERROR_SECURITY_HANDLER_NOT_FOUND = 	721154;
    /// <summary>Security handler instance is not attached to any document, so operation is not possible.</summary>
    public const int SB_PDF_ERROR_SECURITY_HANDLER_NOT_ATTACHED = 	721155;
    /// <summary>No security handler is available to process this request(decrypt/verify).</summary>
    public const int SB_PDF_ERROR_NO_SECURITY_HANDLER = 	721156;
    /// <summary>No signature handler is available to process this request(sign/verify).</summary>
    public const int SB_PDF_ERROR_NO_SIGNATURE_HANDLER = 	721157;
    /// <summary>An unsupported digest algorithm is specified for document signature.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 	721158;
    /// <summary>An unsupported encryption algorithm is used for the document.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_ENCRYPTION_ALGORITHM = 	721159;
    /// <summary>Invalid digest value is specified for document signature.</summary>
    public const int SB_PDF_ERROR_INVALID_DIGEST = 	721160;
    /// <summary>Invalid signature reference dictionary.</summary>
    public const int SB_PDF_ERROR_INVALID_SIGNATURE_REFERENCE = 	721161;
    /// <summary>Invalid security handler.</summary>
    public const int SB_PDF_ERROR_INVALID_SECURITY_HANDLER = 	721162;
    /// <summary>A signature contents dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_SIGNATURE_CONTENTS = 	721163;
    /// <summary>A signature byte range dictionary is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_SIGNATURE_BYTE_RANGE = 	721164;
    /// <summary>File is not properly covered by a ByteRange array.</summary>
    public const int SB_PDF_ERROR_BYTE_RANGE_NOT_COVER_DOCUMENT = 	721165;
    /// <summary>Operation cannot be completed because document is not encrypted.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_NOT_ENCRYPTED = 	721166;
    /// <summary>Operation cannot be completed because document is already signed and has a LockDocument property enabled which prohibits to encrypt it.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_SIGNED_CANT_ENCRYPT = 	721167;
    /// <summary>Operation cannot be completed because document has been already encrypted.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_ENCRYPTED_CANT_ENCRYPT = 	721168;
    /// <summary>Operation cannot be completed because document has been already encrypted.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_ENCRYPTED_CANT_SIGN = 	721169;
    /// <summary>Timestamping cannot be done because document has been already encrypted.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_ENCRYPTED_CANT_TIMESTAMP = 	721170;
    /// <summary>Signature(s) cannot be updated because document has been already encrypted.</summary>
    public const int SB_PDF_ERROR_DOCUMENT_ENCRYPTED_CANT_UPDATE_SIGNATURE = 	721171;
    /// <summary>Operation cannot be completed because document is going to have two or more signatures and it will be encrypted which is not allowed by international standards.</summary>
    public const int SB_PDF_ERROR_CANT_SIGN_AND_ENCRYPT_TOO_MANY_SIGNATURES = 	721172;
    /// <summary>An invalid decryption mode is specified.</summary>
    public const int SB_PDF_ERROR_INVALID_DECRYPTION_MODE = 	721173;
    /// <summary>This operation cannot be completed because it is going to modify the document which is opened in read-only mode.</summary>
    public const int SB_PDF_ERROR_INVALID_DECRYPTION_MODE_CANT_SIGN = 	721174;
    /// <summary>An attempt to modify placeholder of the document signature has failed because the signature has been already updated.</summary>
    public const int SB_PDF_ERROR_SIGNATURE_UPDATED_CANT_MODIFY = 	721175;
    /// <summary>Initial signature couldn't be created because there is no enough space in the document to save its content. Suggested to set a larger value of RequiredSize property is set or make RequiredSize equal to zero and set real value of RequiredSignatureSize property.</summary>
    public const int SB_PDF_ERROR_NO_ENOUGH_SPACE_FOR_SIGNATURE = 	721176;
    /// <summary>Signature update can't be done because there is no enough space in the document to save its content.</summary>
    public const int SB_PDF_ERROR_NO_ENOUGH_SPACE_FOR_SIGNATURE_UPDATE = 	721177;
    /// <summary>Timestamp can't be added because there is no enough space in the document to save its content.</summary>
    public const int SB_PDF_ERROR_NO_ENOUGH_SPACE_FOR_TIMESTAMP = 	721178;
    /// <summary>An error happened during signature parameters extraction.</summary>
    public const int SB_PDF_ERROR_RELOAD_SIGNATURE_FAILED = 	721179;
    /// <summary>The resulting signature is too large compared to the available signature container.</summary>
    public const int SB_PDF_ERROR_SIGNATURE_SIZE_TOO_LARGE = 	721180;
    /// <summary>MDP signature must be first. This error occurs when there is at least one signature present in the document, tryinig to sign it with another signature using MDP signature.</summary>
    public const int SB_PDF_ERROR_MDP_SIGNATURE_NOT_FIRST = 	721181;
    /// <summary>Adobe 8.x compatibility warning error code. This warning according to ETSI TS 102 778-3 is following to the verification of PAdES Basic (PAdES-BES) signatures.</summary>
    public const int SB_PDF_ERROR_ADOBE8_COMPATIBILITY_WARNING = 	721182;
    /// <summary>Decryption failed while reading file objects. This error does not reflect an issue with a particular object and can be safely ignored.</summary>
    public const int SB_PDF_ERROR_CANT_DECRYPT_OBJECT = 	721184;
    /// <summary>A second signature cannot be added to the document.</summary>
    public const int SB_PDF_ERROR_CANT_ADD_SECOND_SIGNATURE = 	721185;
    /// <summary>Signature information is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_SIGNATURE_INFORMATION = 	721186;
    /// <summary>Security handler information is invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_SECURITY_HANDLER_INFORMATION = 	721187;
    /// <summary>Encrypted data is corrupted or inconsistent.</summary>
    public const int SB_PDF_ERROR_INVALID_ENCRYPTED_DATA = 	721188;
    /// <summary>Invalid data padding has been detected after block cipher decryption. Usually this is bad source data or null key.</summary>
    public const int SB_PDF_ERROR_INVALID_BLOCK_CIPHER_PADDING = 	721189;
    /// <summary>Specified encryption key has an invalid size.</summary>
    public const int SB_PDF_ERROR_INVALID_KEY_SIZE = 	721190;
    /// <summary>Password is invalid (not user password or owner password).</summary>
    public const int SB_PDF_ERROR_INVALID_PASSWORD = 	721191;
    /// <summary>Document password parameters are not correctly set or invalid.</summary>
    public const int SB_PDF_ERROR_INVALID_PASSWORD_INFO = 	721192;
    /// <summary>Unable to internally decrypt a document object to intercept it because it is encrypted with an unsupported algorithm.</summary>
    public const int SB_PDF_ERROR_OBJECT_NOT_ENCRYPTED = 	721193;
    /// <summary>Unexpected encryption parameters are found in an encrypted document.</summary>
    public const int SB_PDF_ERROR_UNEXPECTED_CIPHER_INFO = 	721194;
    /// <summary>DocMDP signature can't have FieldMDP embedded into the Perms dictionary.</summary>
    public const int SB_PDF_ERROR_PERMISSIONS_VERIFICATION_FAILED = 	721195;
    /// <summary>Unsupported or unknown password handler revision is found in an encrypted document.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_PASSWORD_HANDLER_REVISION = 	721196;
    /// <summary>Specified signature does not support this subfilter.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_SECURITY_HANDLER_SUBFILTER = 	721197;
    /// <summary>Wrong signing key identifier specified for document signature, certificate for the provided key is not found in the storage.</summary>
    public const int SB_PDF_ERROR_INVALID_SIGNING_CERTIFICATE_CHAIN = 	721198;
    /// <summary>Invalid PKCS#7 data is found in signature.</summary>
    public const int SB_PDF_ERROR_INVALID_PKCS7_DATA = 	721199;
    /// <summary>No signing certificate is set in the PDF component.</summary>
    public const int SB_PDF_ERROR_NO_SIGNING_CERTIFICATE = 	721201;
    /// <summary>No signer certificate can be identified in the signature.</summary>
    public const int SB_PDF_ERROR_NO_SIGNER_CERTIFICATE = 	721202;
    /// <summary>Specified feature is not supported.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_FEATURE = 	721203;
    /// <summary>Unsupported PDF signature type supplied.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_SIGNATURE_TYPE = 	721204;
    /// <summary>No timestamp server is set.</summary>
    public const int SB_PDF_ERROR_NO_TSP_CLIENT = 	721205;
    /// <summary>No recipients with encryption certificates are found in EncryptTo array.</summary>
    public const int SB_PDF_ERROR_NO_ENCRYPTION_CERTIFICATE = 	721206;
    /// <summary>Unsupported key encryption algorithm has been set.</summary>
    public const int SB_PDF_ERROR_UNSUPPORTED_KEY_ENCRYPTION_ALGORITHM = 	721207;
    /// <summary>Encryption failed.</summary>
    public const int SB_PDF_ERROR_ENCRYPTION_FAILED = 	721208;
    /// <summary>Encryption key generation failed.</summary>
    public const int SB_PDF_ERROR_ENCRYPTION_KEY_GENERATION_FAILED = 	721209;
    /// <summary>No decryption key specified with remote decrypt request.</summary>
    public const int SB_PDF_ERROR_NO_DECRYPTION_KEY = 	721210;
    /// <summary>Asynchronous state is incorrect.</summary>
    public const int SB_PDF_ERROR_BAD_ASYNC_STATE = 	721211;
    /// <summary>Destination cryptographic module is not available.</summary>
    public const int SB_PDF_ERROR_DC_MODULE_UNAVAILABLE = 	721212;
    /// <summary>Internal error.</summary>
    public const int SB_XML_ERROR_INTERNAL_ERROR = 	724993;
    /// <summary>Requested feature is not implemented.</summary>
    public const int SB_XML_ERROR_NOT_IMPLEMENTED = 	724994;
    /// <summary>The provided index is out of bounds.</summary>
    public const int SB_XML_ERROR_INDEX_OUT_OF_BOUNDS = 	724995;
    /// <summary>One or more of the parameter are invalid.</summary>
    public const int SB_XML_ERROR_INVALID_PARAMATER = 	724996;
    /// <summary>No document is supplied.</summary>
    public const int SB_XML_ERROR_NO_DOCUMENT_PARAMETER = 	725002;
    /// <summary>No element is supplied to an operation.</summary>
    public const int SB_XML_ERROR_NO_ELEMENT_PARAMETER = 	725003;
    /// <summary>An operation does not have a node supplied.</summary>
    public const int SB_XML_ERROR_NO_NODE_PARAMETER = 	725004;
    /// <summary>No node list is supplied to an operation.</summary>
    public const int SB_XML_ERROR_NO_NODE_LIST_PARAMETER = 	725005;
    /// <summary>No element object is avaialble.</summary>
    public const int SB_XML_ERROR_NO_ELEMENT = 	725006;
    /// <summary>No node object is avaialble.</summary>
    public const int SB_XML_ERROR_NO_NODE = 	725007;
    /// <summary>Node object is invalid.</summary>
    public const int SB_XML_ERROR_INVALID_NODE = 	725008;
    /// <summary>Element object object is invalid.</summary>
    public const int SB_XML_ERROR_INVALID_ELEMENT = 	725009;
    /// <summary>An element was not found at the specified path.</summary>
    public const int SB_XML_ERROR_ELEMENT_NOT_FOUND = 	725010;
    /// <summary>A node was not found at the specified path.</summary>
    public const int SB_XML_ERROR_NODE_NOT_FOUND = 	725011;
    /// <summary>Another element was expected at the specified path.</summary>
    public const int SB_XML_ERROR_UNEXPECTED_ELEMENT = 	725012;
    /// <summary>Unexpected character is found while parsing document.</summary>
    public const int SB_XML_ERROR_INVALID_CHARACTER_AT_POSITION = 	725022;
    /// <summary>End of File is reached during document loading.</summary>
    public const int SB_XML_ERROR_UNEXPECTED_END_OF_FILE = 	725023;
    /// <summary>No character encoding is specified.</summary>
    public const int SB_XML_ERROR_NO_ENCODING = 	725024;
    /// <summary>Malformed UTF-8 input sequence is found.</summary>
    public const int SB_XML_ERROR_MALFORMED_SEQUENCE = 	725025;
    /// <summary>Invalid UTF-8 input sequence is found.</summary>
    public const int SB_XML_ERROR_INVALID_SEQUENCE = 	725026;
    /// <summary>Invalid character.</summary>
    public const int SB_XML_ERROR_INVALID_CHAR = 	725027;
    /// <summary>Parsing error.</summary>
    public const int SB_XML_ERROR_PARSE_FAILED_AT_POSITION = 	725042;
    /// <summary>Document element name is not set.</summary>
    public const int SB_XML_ERROR_DOCUMENT_ELEMENT_EMPTY_NAME = 	725043;
    /// <summary>Element name is not set.</summary>
    public const int SB_XML_ERROR_ELEMENT_EMPTY_NAME = 	725044;
    /// <summary>Node name is not set.</summary>
    public const int SB_XML_ERROR_NODE_EMPTY_NAME = 	725045;
    /// <summary>Node data was loaded but subsequent reloading by chunks has failed.</summary>
    public const int SB_XML_ERROR_NODE_DATA_RELOAD_FAILED = 	725046;
    /// <summary>Node has no data to save</summary>
    public const int SB_XML_ERROR_RAW_DATA_LOAD_FAILED = 	725047;
    /// <summary>Node has no child node at the specified index.</summary>
    public const int SB_XML_ERROR_NODE_NO_CHILD_NODES = 	725048;
    /// <summary>Node belongs to different XML Document</summary>
    public const int SB_XML_ERROR_NODE_WRONG_DOCUMENT = 	725049;
    /// <summary>Node has invalid type</summary>
    public const int SB_XML_ERROR_NODE_INVALID_NODE_TYPE = 	725050;
    /// <summary>Node already has a parent node.</summary>
    public const int SB_XML_ERROR_NODE_HAS_PARENT = 	725051;
    /// <summary>Node can't be its own parent.</summary>
    public const int SB_XML_ERROR_NODE_PARENT_EQUAL_SELF = 	725052;
    /// <summary>Invalid character is used for attribute value declaration.</summary>
    public const int SB_XML_ERROR_NODE_INVALID_QUOTE = 	725053;
    /// <summary>Invalid parameter offset is supplied.</summary>
    public const int SB_XML_ERROR_INVALID_PARAMETER_OFFSET = 	725054;
    /// <summary>Specified character encoding is not supported.</summary>
    public const int SB_XML_ERROR_INVALID_ENCODING = 	725055;
    /// <summary>Cannot override default "xml" namespace prefix.</summary>
    public const int SB_XML_ERROR_DEFAULT_PREFIX_OVERRIDE = 	725056;
    /// <summary>Canonicalization method is invalid.</summary>
    public const int SB_XML_ERROR_INVALID_C14N_METHOD = 	725057;
    /// <summary>No canonicalization method is supplied.</summary>
    public const int SB_XML_ERROR_NO_C14N_METHOD = 	725058;
    /// <summary>A node of invalid type is supplied to an XPath operation.</summary>
    public const int SB_XML_ERROR_INVALID_XPATH_NODE_TYPE = 	725082;
    /// <summary>A node of invalid type is supplied to an XPath operation.</summary>
    public const int SB_XML_ERROR_INVALID_XPATH_VARIABLE_VALUE = 	725083;
    /// <summary>Base64 encoding has failed.</summary>
    public const int SB_XML_ERROR_BASE64_ENCODING_FAILED = 	725249;
    /// <summary>Base64 decoding has failed.</summary>
    public const int SB_XML_ERROR_BASE64_DECODING_FAILED = 	725250;
    /// <summary>Id extraction has failed.</summary>
    public const int SB_XML_ERROR_ID_EXTRACT_FAILED = 	725251;
    /// <summary>Date/time parsing has failed.</summary>
    public const int SB_XML_ERROR_DATETIME_PARSE_FAILED = 	725252;
    /// <summary>Data/time format is invalid.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_DATETIME_FORMAT = 	725253;
    /// <summary>The supplied public key is invalid.</summary>
    public const int SB_XML_ERROR_INVALID_PUBLIC_KEY = 	725761;
    /// <summary>No signing certificate is supplied.</summary>
    public const int SB_XML_ERROR_NO_SIGNING_CERTIFICATE = 	725762;
    /// <summary>Digest algorithm is not supported by the component.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 	725763;
    /// <summary>Elliptic curve field is not supported by the component.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_EC_FIELD_TYPE = 	725764;
    /// <summary>MGF algorithm is not supported.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_MASK_GENERATION_FUNCTION = 	725765;
    /// <summary>Elliptic curve field prime type is unknown.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_EC_PRIME_NUMBER_TYPE = 	725766;
    /// <summary>No key data is specified.</summary>
    public const int SB_XML_ERROR_NO_KEY_DATA = 	725770;
    /// <summary>No HMAC key data is specified.</summary>
    public const int SB_XML_ERROR_NO_HMAC_KEY_DATA = 	725771;
    /// <summary>No DSA key data is specified.</summary>
    public const int SB_XML_ERROR_NO_DSA_KEY_DATA = 	725772;
    /// <summary>No RSA key data is specified.</summary>
    public const int SB_XML_ERROR_NO_RSA_KEY_DATA = 	725773;
    /// <summary>No ECDSA key data is specified.</summary>
    public const int SB_XML_ERROR_NO_ECDSA_KEY_DATA = 	725774;
    /// <summary>No GOST94 key data is specified.</summary>
    public const int SB_XML_ERROR_NO_GOST94_KEY_DATA = 	725775;
    /// <summary>No GOST2001 key data is specified.</summary>
    public const int SB_XML_ERROR_NO_GOST2001_KEY_DATA = 	725776;
    /// <summary>Invalid key data is specified.</summary>
    public const int SB_XML_ERROR_INVALID_KEY_DATA = 	725777;
    /// <summary>Unsupported HMAC method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_HMAC_METHOD = 	725778;
    /// <summary>Unsupported signature method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_METHOD = 	725779;
    /// <summary>Unsupported signature algorithm is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_ALGORITHM = 	725780;
    /// <summary>Asynchronous state is incorrect.</summary>
    public const int SB_XML_ERROR_BAD_ASYNC_STATE = 	725781;
    /// <summary>Asynchronous signature is not available.</summary>
    public const int SB_XML_ERROR_NO_ASYNC_SIGNATURE = 	725782;
    /// <summary>Synchronous operation is invalid in async mode.</summary>
    public const int SB_XML_ERROR_ASYNC_MODE_NOT_SUPPORTED = 	725783;
    /// <summary>Timestamping has failed.</summary>
    public const int SB_XML_ERROR_TIMESTAMP_FAILED = 	725784;
    /// <summary>No signature is loaded.</summary>
    public const int SB_XML_ERROR_SIGNATURE_NOT_LOADED = 	725785;
    /// <summary>No parameters are supplied for the RSA PSS method.</summary>
    public const int SB_XML_ERROR_NO_RSA_PSS_PARAMETERS = 	725786;
    /// <summary>More than one XAdES qualifying properties element is present in the signature.</summary>
    public const int SB_XML_ERROR_TOO_MANY_QUALIFYING_PROPERTIES = 	725787;
    /// <summary>More than one XAdES signature properties element is present in the signature.</summary>
    public const int SB_XML_ERROR_TOO_MANY_SIGNATURE_PROPERTIES = 	725788;
    /// <summary>No XAdES signature properties element is present in the signature.</summary>
    public const int SB_XML_ERROR_NO_SIGNATURE_PROPERTIES = 	725789;
    /// <summary>Certificate loading has failed.</summary>
    public const int SB_XML_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = 	725790;
    /// <summary>Certificate public key algorithm is not supported.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_CERTIFICATE_PUBLIC_KEY_ALGORITHM = 	725791;
    /// <summary>Remote sign operation has been failed</summary>
    public const int SB_XML_ERROR_REMOTE_SIGN_FAILED = 	725792;
    /// <summary>AES key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_AES_KEY_LENGTH = 	726017;
    /// <summary>Camellia key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_CAMELLIA_KEY_LENGTH = 	726018;
    /// <summary>AES wrapped key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_AES_WRAPPED_KEY_LENGTH = 	726019;
    /// <summary>Encryption result of a push node is always CipherData element, so external cipher mode is not allowed.</summary>
    public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_ENCRYPTION = 	726020;
    /// <summary>Encryption result of a push node list encryption is always CipherData elements, so external cipher mode is not allowed.</summary>
    public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_LIST_ENCRYPTION = 	726021;
    /// <summary>Encryption result of a push node list encryption is always collection of EncryptedData elements, so element cipher mode is not allowed.</summary>
    public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_NODE_LIST_ENCRYPTION = 	726022;
    /// <summary>Encryption result of a binary data encryption method is always EncryptedData element, so element cipher mode is not allowed.</summary>
    public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_BINARY_ENCRYPTION = 	726023;
    /// <summary>Encryption result of a binary data encryption method is always EncryptedData element.</summary>
    public const int SB_XML_ERROR_INVALID_CONTENT_MODE_FOR_BINARY_ENCRYPTION = 	726024;
    /// <summary>EncryptedData element has not been loaded.</summary>
    public const int SB_XML_ERROR_ENCRYPTED_DATA_NOT_LOADED = 	726025;
    /// <summary>No key encryption key data is specified.</summary>
    public const int SB_XML_ERROR_NO_KEY_ENCRYPTION_KEY_DATA = 	726026;
    /// <summary>Invalid key encryption data is specified.</summary>
    public const int SB_XML_ERROR_INVALID_KEY_ENCRYPTION_KEY_DATA = 	726027;
    /// <summary>Invalid key wrap algorithm is used to encrypt some key.</summary>
    public const int SB_XML_ERROR_INVALID_KEY_WRAP_METHOD = 	726028;
    /// <summary>Unsupported encryption method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_ENCRYPTION_METHOD = 	726029;
    /// <summary>Unsupported key encryption key method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_KEY_METHOD = 	726031;
    /// <summary>Unsupported key encryption key method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_TYPE = 	726032;
    /// <summary>Unsupported key wrap method is set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_KEY_WRAP_METHOD = 	726033;
    /// <summary>Unsupported key transport method has been set.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_KEY_TRANSPORT_METHOD = 	726034;
    /// <summary>TripleDES wrapped key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_TRIPLE_DES_WRAPPED_KEY_LENGTH = 	726035;
    /// <summary>AES encrypted wrapped key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_AES_ENCRYPTED_WRAPPED_KEY_LENGTH = 	726036;
    /// <summary>EncryptedKey element does not contain a valid wrapped key.</summary>
    public const int SB_XML_ERROR_INVALID_ENCRYPTED_WRAPPED_KEY = 	726037;
    /// <summary>EncryptedData element does not contain a valid encrypted data.</summary>
    public const int SB_XML_ERROR_INVALID_ENCRYPTED_DATA = 	726038;
    /// <summary>TripleDES encrypted wrapped key has an invalid length</summary>
    public const int SB_XML_ERROR_INVALID_TRIPLE_DES_ENCRYPTED_WRAPPED_KEY_LENGTH = 	726039;
    /// <summary>Attribute nodes can't be encrypted.</summary>
    public const int SB_XML_ERROR_CANT_ENCRYPT_ATTRIBUTE_NODE = 	726040;
    /// <summary>No CipherValue element is found in the EncryptedData element</summary>
    public const int SB_XML_ERROR_NO_CIPHER_VALUE = 	726041;
    /// <summary>Key derivation method has not been supported yet.</summary>
    public const int SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED = 	726042;
    /// <summary>XAdES version string is invalid.</summary>
    public const int SB_XML_ERROR_INVALID_XADES_VERSION = 	726273;
    /// <summary>XAdES version is not supported.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_XADES_VERSION = 	726274;
    /// <summary>XAdES object has invalid type.</summary>
    public const int SB_XML_ERROR_INVALID_OBJECT_TYPE_PARAMETER = 	726275;
    /// <summary>SignaturePolicy qualifier type is not known.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_QUALIFIER_TYPE = 	726276;
    /// <summary>Encoding of CRL or OCSP response data is not supported.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_PKI_DATA_ENCODING_METHOD = 	726277;
    /// <summary>XML Signature type is not compatible with XAdES v1.1.1 signature.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_PROPERTY = 	726278;
    /// <summary>XML Signature type is not compatible with XAdES v1.1.1 and v1.2.2 versions of signature.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_V122_PROPERTY = 	726279;
    /// <summary>This XAdES signature form is not supported.</summary>
    public const int SB_XML_ERROR_UNSUPPORTED_XADES_FORM = 	726280;
    /// <summary>An attempt to reference to a document without a context has been detected.</summary>
    public const int SB_XML_ERROR_INCLUDE_NO_CONTEXT = 	726281;
    /// <summary>An attempt to reference to a document by invalid context has been detected.</summary>
    public const int SB_XML_ERROR_INCLUDE_INVALID_CONTEXT = 	726282;
    /// <summary>No timestamp server is set.</summary>
    public const int SB_XML_ERROR_NO_TSP_CLIENT = 	726283;
    /// <summary>A signing certificate is not found in the chain.</summary>
    public const int SB_XML_ERROR_SIGNING_CERTIFICATE_NOT_FOUND = 	726284;
    /// <summary>Signature has no XAdES qualifying properties.</summary>
    public const int SB_XML_ERROR_QUALIFYING_PROPERTIES_NOT_FOUND = 	726285;
    /// <summary>Not all the validation data are pressent for the signature.</summary>
    public const int SB_XML_ERROR_VALIDATION_INFORMATION_INCOMPLETE = 	726286;
    /// <summary>No signer processor associated with the signature.</summary>
    public const int SB_XML_ERROR_SIGNER_PROCESSOR_EXPECTED = 	726287;
    /// <summary>Supplied certificate does not match the certificate referenced in the signature.</summary>
    public const int SB_XML_ERROR_RETRIEVED_CERTIFICATE_NOT_MATCH = 	726288;
    /// <summary>Supplied CRL does not match the CRL referenced in the signature.</summary>
    public const int SB_XML_ERROR_RETRIEVED_CRL_NOT_MATCH = 	726289;
    /// <summary>Supplied OCSP response does not match the corresponding record in the signature.</summary>
    public const int SB_XML_ERROR_RETRIEVED_OCSP_RESPONSE_NOT_MATCH = 	726290;
    /// <summary>Can't add signed signature property for unsigned signature.</summary>
    public const int SB_XML_ERROR_UNSIGNED_SIGNATURE_PROPERTY_ADD_FAILED = 	726291;
    /// <summary>Can't add time-stamp on all data objects for document that is signed an will be modified.</summary>
    public const int SB_XML_ERROR_DOCUMENT_SIGNED_CANT_ADD_ALL_DATA_OBJECTS_TIMESTAMP = 	726293;
    /// <summary>Signature verifier, associated with the signature, is required.</summary>
    public const int SB_XML_ERROR_VERIFIER_PROCESSOR_EXPECTED = 	726295;
    /// <summary>Internal error</summary>
    public const int SB_SOAP_ERROR_INTERNAL_ERROR = 	729089;
    /// <summary>Requested feature is not implemented</summary>
    public const int SB_SOAP_ERROR_NOT_IMPLEMENTED = 	729090;
    /// <summary>Requested operation is not supported</summary>
    public const int SB_SOAP_ERROR_UNSUPPORTED_OPERATION = 	729093;
    /// <summary>The document already contains a root element.</summary>
    public const int SB_SOAP_ERROR_DOCUMENT_ELEMENT_EXISTS = 	729099;
    /// <summary>The envelope already contains the Body element and its another instance should not be created</summary>
    public const int SB_SOAP_ERROR_ENVELOPE_BODY_ELEMENT_EXISTS = 	729100;
    /// <summary>The envelope already contains the Header element and its another instance should not be created</summary>
    public const int SB_SOAP_ERROR_ENVELOPE_HEADER_ELEMENT_EXISTS = 	729101;
    /// <summary>Body element is not loaded</summary>
    public const int SB_SOAP_ERROR_BODY_ELEMENT_NOT_LOADED = 	729102;
    /// <summary>Header element is not loaded</summary>
    public const int SB_SOAP_ERROR_HEADER_ELEMENT_NOT_LOADED = 	729103;
    /// <summary>Header block is not loaded</summary>
    public const int SB_SOAP_ERROR_HEADER_BLOCK_NOT_LOADED = 	729104;
    /// <summary>SOAP message is not loaded</summary>
    public const int SB_SOAP_ERROR_MESSAGE_NOT_LOADED = 	729105;
    /// <summary>No WS-Security headers could be found in the SOAP document</summary>
    public const int SB_SOAP_ERROR_WSSE_NO_HEADER_BLOCK = 	729345;
    /// <summary>WS-Security token is not loaded</summary>
    public const int SB_SOAP_ERROR_WSSE_TOKEN_NOT_LOADED = 	729346;
    /// <summary>WS-Security token element is not loaded</summary>
    public const int SB_SOAP_ERROR_WSSE_ELEMENT_NOT_LOADED = 	729347;
    /// <summary>WS-Security binary security token is not loaded</summary>
    public const int SB_SOAP_ERROR_WSSE_BINARY_SECURITY_TOKEN_NOT_LOADED = 	729348;
    /// <summary>WS-Security token password data is not loaded</summary>
    public const int SB_SOAP_ERROR_WSSE_PASSWORD_NOT_LOADED = 	729349;
    /// <summary>WS-Security token nonce data is not loaded</summary>
    public const int SB_SOAP_ERROR_WSSE_NONCE_NOT_LOADED = 	729350;
    /// <summary>Failed to add WS-Security token to the SOAP document</summary>
    public const int SB_SOAP_ERROR_WSSE_ADD_TOKEN_FAILED = 	729351;
    /// <summary>Binary Security Token value type value is invalid or its internal format is not supported</summary>
    public const int SB_SOAP_ERROR_WSSE_INVALID_BINARY_SECURITY_TOKEN_VALUE_TYPE = 	729352;
    /// <summary>Username token nonce element exists</summary>
    public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_NONCE_ELEMENT_EXISTS = 	729353;
    /// <summary>Username token password element exists</summary>
    public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_PASSWORD_ELEMENT_EXISTS = 	729354;
    /// <summary>Username token username element exists</summary>
    public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_USERNAME_ELEMENT_EXISTS = 	729355;
    /// <summary>Time protocol date/time value is not loaded</summary>
    public const int SB_SOAP_ERROR_WSU_DATETIME_NOT_LOADED = 	729356;
    /// <summary>Timestamp created element exists</summary>
    public const int SB_SOAP_ERROR_WSU_TIMESTAMP_CREATED_ELEMENT_EXISTS = 	729357;
    /// <summary>Timestamp expires element exists</summary>
    public const int SB_SOAP_ERROR_WSU_TIMESTAMP_EXPIRES_ELEMENT_EXISTS = 	729358;
    /// <summary>Username token created element exists</summary>
    public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_CREATED_ELEMENT_EXISTS = 	729359;
    /// <summary>Security handler has been already registered in the signature.</summary>
    public const int SB_SOAP_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 	729601;
    /// <summary>Operation cannot be completed because there is no attached signature handler in the signature.</summary>
    public const int SB_SOAP_ERROR_SIGNATURE_HANDLER_NOT_ATTACHED = 	729602;
    /// <summary>Signing cannot be completed because there is no attached signature handler in the signature.</summary>
    public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_SIGN = 	729603;
    /// <summary>Signature calculation is required before validating.</summary>
    public const int SB_SOAP_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = 	729604;
    /// <summary>Signature async signing cannot be completed because there is no active signature operation.</summary>
    public const int SB_SOAP_ERROR_NO_SIGNATURE_CANT_COMPLETE_ASYNC_SIGN = 	729605;
    /// <summary>Signature target element has no Id while signature requires it.</summary>
    public const int SB_SOAP_ERROR_TARGET_ELEMENT_HAS_NO_ID = 	729606;
    /// <summary>Signature is requested without source data to sign.</summary>
    public const int SB_SOAP_ERROR_NOTHING_TO_SIGN = 	729607;
    /// <summary>Signature creation is requested without signing certificate.</summary>
    public const int SB_SOAP_ERROR_NO_CERTIFICATE = 	729608;
    /// <summary>Certificate element data is either not supplied or is invalid.</summary>
    public const int SB_SOAP_ERROR_NO_KEY_DATA = 	729609;
    /// <summary>Certificate element data is either not supplied or is invalid.</summary>
    public const int SB_SOAP_ERROR_SIGNATURE_ELEMENT_MODIFICATION_FAILED = 	729611;
    /// <summary>Specified parameters combination is invalid.</summary>
    public const int SB_SOAP_ERROR_INVALID_PARAMETERS_COMBINATION = 	729612;
    /// <summary>Handler can't change WS-Security header entry after signing.</summary>
    public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_CHANGE_SECURITY_HEADER_BLOCK = 	729613;
    /// <summary>Response HTTP status code indicates the error</summary>
    public const int SB_SOAP_ERROR_UNEXPECTED_HTTP_STATUS_CODE = 	729857;
    /// <summary>HTTP client is not provided to pull confirmation data from the service provider</summary>
    public const int SB_SOAP_ERROR_NO_HTTP_CLIENT = 	729858;
    /// <summary>Provided parts list is invalid</summary>
    public const int SB_SOAP_ERROR_INVALID_PARTS_LIST_PARAMETER = 	729859;
    /// <summary>Provided string value can't be converted to Boolean</summary>
    public const int SB_SOAP_ERROR_INVALID_BOOLEAN_VALUE = 	729860;
    /// <summary>Provided string value can't be converted to a number</summary>
    public const int SB_SOAP_ERROR_INVALID_NUMBER_VALUE = 	729861;
    /// <summary>Provided string value can't be converted to DateTime</summary>
    public const int SB_SOAP_ERROR_INVALID_DATETIME_VALUE = 	729862;
    /// <summary>Provided string value can't be decoded/encoded from/to base64</summary>
    public const int SB_SOAP_ERROR_INVALID_BASE64_VALUE = 	729863;
    /// <summary>Provided XMl element name is invalid</summary>
    public const int SB_SOAP_ERROR_INVALID_PARAMETER_NAME = 	729864;
    /// <summary>Internal error has been occurred.</summary>
    public const int SB_OFFICE_ERROR_INTERNAL_ERROR = 	733185;
    /// <summary>Requested feature is not implemented.</summary>
    public const int SB_OFFICE_ERROR_NOT_IMPLEMENTED = 	733186;
    /// <summary>The storage doesn't have entity with passed index.</summary>
    public const int SB_OFFICE_ERROR_INDEX_OUT_OF_BOUNDS = 	733187;
    /// <summary>Document is not opened.</summary>
    public const int SB_OFFICE_ERROR_DOCUMENT_NOT_OPENED = 	733195;
    /// <summary>Document is not encrypted.</summary>
    public const int SB_OFFICE_ERROR_DOCUMENT_NOT_ENCRYPTED = 	733196;
    /// <summary>Unsupported document format is specified to an operation.</summary>
    public const int SB_OFFICE_ERROR_DOCUMENT_FORMAT_UNSUPPORTED_OPERATION = 	733197;
    /// <summary>Specified entity is already assigned to the storage.</summary>
    public const int SB_OFFICE_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 	733198;
    /// <summary>A specified format for the document is invalid.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DOCUMENT_FORMAT = 	733199;
    /// <summary>Document has an invalid type.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DOCUMENT_TYPE = 	733200;
    /// <summary>No supported signature handler available for the signature.</summary>
    public const int SB_OFFICE_ERROR_INVALID_SIGNATURE_HANDLER = 	733201;
    /// <summary>No appropriate encryption handler is available for the document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HANDLER = 	733202;
    /// <summary>Encryption handler can't be changed because the document perhaps has been already encrypted.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTION_HANDLER_CHANGE_FAILED = 	733203;
    /// <summary>When a signature is attached, calculated signature data should not be changed.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_ATTACH = 	733204;
    /// <summary>Desired operation can't be performed due to signature is not attached any signature handler and it cannot process it and a part of the underlying document.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_HANDLER_NOT_ATTACHED = 	733205;
    /// <summary>Signature can't be attached to the signature handler. This could have happened when a signature attribute is invalid or specified format is perhaps invalid.</summary>
    public const int SB_OFFICE_ERROR_CANT_ATTACH_SIGNATURE = 	733206;
    /// <summary>Signature can't be detached because calculated signature data is preserved.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_DETACH = 	733207;
    /// <summary>Document signing can't be continued because document is a spreadsheets and it is a shared workbook which can't be signed. Signing of this type of documents in supported by Microsoft Excel 2019 and newer versions.</summary>
    public const int SB_OFFICE_ERROR_SHARED_WORKBOOK_CANT_SIGN = 	733208;
    /// <summary>Invalid encryption stream. This error can occur when a document contains StandardEncryption or ExternalEncryption properties and a used encryption handler doesn't support this properties.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_STREAM = 	733209;
    /// <summary>This error can occur when a UserEditAtom record has an unexpected type, has invalid size.</summary>
    public const int SB_OFFICE_ERROR_INVALID_USER_EDIT_ATOM = 	733210;
    /// <summary>This error can occur when a PersistDirectoryAtom record has an unexpected type, has invalid size.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PERSIST_DIRECTORY_ATOM = 	733211;
    /// <summary>EncryptedPackage stream entry has not been loaded.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_ENTRY_NOT_FOUND = 	733212;
    /// <summary>Encryption handler does not support method of OfficeDocument class to modiify stream directly, because only packages and documents MAY be encrypted and package encryption can't be done.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTION_HANDLER_CANT_ENCRYPT_DOCUMENT = 	733213;
    /// <summary>A BOF record to specify a Workbook has not been found in the specified substream.</summary>
    public const int SB_OFFICE_ERROR_WORKBOOK_BOF_RECORD_NOT_FOUND = 	733214;
    /// <summary>Encryption can't be changed because the document has been already encrypted.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTION_FAILED_DOCUMENT_ENCRYPTED = 	733215;
    /// <summary>Encryption can't be changed because the document has been already signed.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTION_FAILED_DOCUMENT_SIGNED = 	733216;
    /// <summary>ArtBStoreContainerFileBlock block parsing error. This error can occur when a block is invalid.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ART_BSTORE_CONTAINER_FILE_BLOCK = 	733217;
    /// <summary>ArtBStoreContainerFileBlock parsing error. This error can occur when a block has unsupported type of block or has unsupported pictrue format.</summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_ART_BSTORE_CONTAINER_FILE_BLOCK = 	733218;
    /// <summary>DataSpaces storage has no DataSpaceVersion entry.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACES_VERSION_ENTRY_NOT_FOUND = 	733219;
    /// <summary>DataSpaces storage has no DataSpaceMap entry.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACE_MAP_ENTRY_NOT_FOUND = 	733220;
    /// <summary>DataSpaces storage has no DataSpaceInfo factory entry.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACE_INFO_ENTRY_NOT_FOUND = 	733221;
    /// <summary>DataSpaces storage has no TransformInfo/StrongEncryptionTransform stream entry.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACES_TRANSFORM_INFO_ENTRY_NOT_FOUND = 	733222;
    /// <summary>The DataSpaceMap entry doesn't contain reference to the StrongEncryptionDataSpace data space entry.</summary>
    public const int SB_OFFICE_ERROR_STRONG_ENCRYPTION_DATA_SPACE_ENTRY_NOT_FOUND = 	733223;
    /// <summary>The TransformInfo/StrongEncryptionTransform entry doesn't contain reference to the tranform.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACES_STRONG_ENCRYPTION_TRANSFORM_NOT_FOUND = 	733224;
    /// <summary>The TransformInfo/StrongEncryptionTransform entry doesn't contain reference to the primary transform.</summary>
    public const int SB_OFFICE_ERROR_DATA_SPACES_STRONG_ENCRYPTION_TRANSFORM_PRIMARY_NOT_FOUND = 	733225;
    /// <summary>Invalid DataSpaceDefinition/TransformReferences entry is found in the DataSpaces storage.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_DEFINITION_TRANSFORM_REFERENCE_ENTRY = 	733226;
    /// <summary>Invalid TransformInfoHeader element is found in the DataSpaces storage.</summary>
    public const int SB_OFFICE_ERROR_INVALID_TRANSFORM_INFO_HEADER = 	733227;
    /// <summary>EncryptionInfo entry has not been loaded.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTION_INFO_ENTRY_NOT_FOUND = 	733228;
    /// <summary>This error can occur when an invalid current user stream size is found in the document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CURRENT_USER_STREAM_SIZE = 	733229;
    /// <summary>This error can occur when signature data is corrupted; possibly signed part contents were chadged.</summary>
    public const int SB_OFFICE_ERROR_CORRUPTED_PACKAGE_SIGNATURE = 	733230;
    /// <summary>Origin part is not loaded yet.</summary>
    public const int SB_OFFICE_ERROR_ORIGIN_PART_NOT_FOUND = 	733231;
    /// <summary>Unable to read data from file due to an unspecified error.</summary>
    public const int SB_OFFICE_ERROR_DATA_READ_FAILED = 	733232;
    /// <summary>Fixed document part is not loaded yet.</summary>
    public const int SB_OFFICE_ERROR_FIXED_DOCUMENT_PART_NOT_FOUND = 	733233;
    /// <summary>Fixed document sequence part is not loaded yet.</summary>
    public const int SB_OFFICE_ERROR_FIXED_DOCUMENT_SEQUENCE_PART_NOT_FOUND = 	733234;
    /// <summary>This error can be raised when a signature preservation part is unignoring.</summary>
    public const int SB_OFFICE_ERROR_INVALID_SIGNATURE_DEFINITION_PART = 	733235;
    /// <summary>Signature definitions part is not loaded yet.</summary>
    public const int SB_OFFICE_ERROR_NO_SIGNATURE_DEFINITION = 	733236;
    /// <summary>Invalid param value.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PARAM_VALUE = 	733237;
    /// <summary>Office document part is not loaded yet.</summary>
    public const int SB_OFFICE_ERROR_NO_OFFICE_DOCUMENT_PART = 	733238;
    /// <summary>Property doesn't contain a value while the document is a spreadsheet where signature calculation is needed.</summary>
    public const int SB_OFFICE_ERROR_CALC_PROPS_FAILED_SIGNED_SPREADSHEET = 	733239;
    /// <summary>Specified algorithm is not supported.</summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_ALGORITHM = 	733441;
    /// <summary>Specified digest algorithm is not supported.</summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 	733442;
    /// <summary>Specified cipher mode is not supported.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CIPHER_MODE = 	733443;
    /// <summary>Password is invalid.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PASSWORD = 	733444;
    /// <summary>Invalid encrypted package stream size value is specified.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTED_PACKAGE_STREAM_SIZE_VALUE = 	733445;
    /// <summary>Invalid encryption header parameter.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_FLAGS = 	733446;
    /// <summary>Invalid encryption algorithm type parameter.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_ALGORITHM = 	733447;
    /// <summary>Invalid digest algorithm type parameter.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DIGEST_ALGORITHM = 	733448;
    /// <summary>Invalid encryption key size. The key size and encryption algorithm mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_ALGORITHM_KEY_SIZE = 	733449;
    /// <summary>Invalid encryption salt size.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_VERIFIER_SALT_SIZE = 	733450;
    /// <summary>Invalid encryption header salt key size. The specified salt size and encryption algorithm cipher mode mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_SALT_SIZE = 	733451;
    /// <summary>Invalid block size. The specified salt size and encryption algorithm block size mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_BLOCK_SIZE = 	733452;
    /// <summary>Invalid hash size. The specified hash size and digest algorithm type mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_HASH_SIZE = 	733453;
    /// <summary>Invalid spin count. The value is above allowed limit.</summary>
    public const int SB_OFFICE_ERROR_INVALID_SPIN_COUNT = 	733454;
    /// <summary>Invalid CryptoAPI encryption HMAC key size. The specified salt size and encryption algorithm hash size mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_HMAC_KEY_SIZE = 	733455;
    /// <summary>Invalid encryption entry checksum value. The StreamInfoUtils entry data is corrupted.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CHECKSUM = 	733456;
    /// <summary>Invalid FileEntry size value is specified.</summary>
    public const int SB_OFFICE_ERROR_INVALID_FILE_ENTRY_SIZE_VALUE = 	733457;
    /// <summary>Invalid encrypted package key verifier size. The specified key verifier size and hash size mismatch.</summary>
    public const int SB_OFFICE_ERROR_INVALID_VERIFIER_HASH_SIZE = 	733458;
    /// <summary>Invalid encryption key length.</summary>
    public const int SB_OFFICE_ERROR_INVALID_KEY_LENGTH = 	733459;
    /// <summary>Insufficient data to complete the operation.</summary>
    public const int SB_OFFICE_ERROR_INSUFFICIENT_DATA = 	733460;
    /// <summary>No value is specified for writing a size of encrypted package stream entry.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_DATA_SIZE_READ_FAILED = 	733461;
    /// <summary>No value is specified for writing a size of encrypted package stream entry.</summary>
    public const int SB_OFFICE_ERROR_ENCRYPTED_PACKAGE_DATA_SIZE_WRITE_FAILED = 	733462;
    /// <summary>Encryption handler can't modifyy encryption properties because the document has been already encrypted.</summary>
    public const int SB_OFFICE_ERROR_CANT_MODIFY_ENCRYPTION_HANDLER_PROPERTIES = 	733463;
    /// <summary>Signature handler can't modify signature properties because the signature has been calculated.</summary>
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNATURE_PROPERTIES = 	733464;
    /// <summary>Key encryptors can't be changed because the document might be already encrypted.</summary>
    public const int SB_OFFICE_ERROR_CANT_MODIFY_KEY_ENCRYPTORS = 	733465;
    /// <summary>Password is too short and can't be used in encryption key derivation algorithm for this key encryptor type.</summary>
    public const int SB_OFFICE_ERROR_PASSWORD_TOO_SHORT = 	733466;
    /// <summary>Password is too long and can't be used in encryption key derivation algorithm for this key encryptor type.</summary>
    public const int SB_OFFICE_ERROR_PASSWORD_TOO_LONG = 	733467;
    /// <summary>Data integrity error. Some block are incorrect or part of the encrypted stream is lost.</summary>
    public const int SB_OFFICE_ERROR_DATA_INTEGRITY_ERROR = 	733468;
    /// <summary>Encrypted package stream entry is not a file entry.</summary>
    public const int SB_OFFICE_ERROR_FILE_ENTRY_NOT_ENCRYPTED = 	733469;
    /// <summary>Invalid auto-increment parameter value.</summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_AUTO_INCREMENT_PARAMETER_VALUE = 	733470;
    /// <summary>Signature creation is requested without certificate.</summary>
    public const int SB_OFFICE_ERROR_NO_CERTIFICATE = 	733471;
    /// <summary>A valid certificate element data is either not supplied.</summary>
    public const int SB_OFFICE_ERROR_NO_KEY_DATA = 	733472;
    /// <summary>When a signature is currently being sigend, calculated signature data should not be changed.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_SIGN = 	733473;
    /// <summary>Signing cannot be perfomed because protected document is not supported for signing.</summary>
    public const int SB_OFFICE_ERROR_PROTECTED_DOCUMENT_SIGN_UNSUPPORTED = 	733474;
    /// <summary>Signature verification cannot be completed because the signature data is not calculated.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = 	733475;
    /// <summary>There are no data specified for signature.</summary>
    public const int SB_OFFICE_ERROR_NOTHING_TO_SIGN = 	733476;
    /// <summary>Package object does not contain the required element.</summary>
    public const int SB_OFFICE_ERROR_PACKAGE_OBJECT_ELEMENT_NOT_FOUND = 	733477;
    /// <summary>Invalid package document parts encryption status special object element is found in the signature.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PACKAGE_OBJECT_ELEMENT = 	733478;
    /// <summary>Invalid content type is specified in package document part encryption status element.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PACKAGE_PART_CONTENT_TYPE = 	733479;
    /// <summary>Invalid relationship references transform element is found in the package manifest object.</summary>
    public const int SB_OFFICE_ERROR_INVALID_TRANSFORM_IN_PACKAGE_MANIFEST_ELEMENT = 	733480;
    /// <summary>Unsupported canonicalization method is specified to the signature handler.</summary>
    public const int SB_OFFICE_ERROR_UNSUPPORTED_CANONICALIZATION_METHOD = 	733482;
    /// <summary>No signed package part is provided.</summary>
    public const int SB_OFFICE_ERROR_NO_PACKAGE_PART = 	733483;
    /// <summary>Part has no relationships.</summary>
    public const int SB_OFFICE_ERROR_NO_RELATIONSHIPS = 	733484;
    /// <summary>No signed part is provided.</summary>
    public const int SB_OFFICE_ERROR_NO_SIGNED_PART = 	733485;
    /// <summary>No signed entry is provided.</summary>
    public const int SB_OFFICE_ERROR_NO_SIGNED_ENTRY = 	733486;
    /// <summary>No signed part is provided.</summary>
    public const int SB_OFFICE_ERROR_SIGNED_PART_NOT_ATTACHED = 	733487;
    /// <summary>Specified package part has not been found.</summary>
    public const int SB_OFFICE_ERROR_PACKAGE_PART_NOT_FOUND = 	733488;
    /// <summary>Specified package entry has not been found.</summary>
    public const int SB_OFFICE_ERROR_PACKAGE_ENTRY_NOT_FOUND = 	733489;
    /// <summary>Signed parts can't be modified because signature data has been calculated.</summary>
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNED_PARTS = 	733490;
    /// <summary>Signed entries can't be modified because signature data has been calculated.</summary>
    public const int SB_OFFICE_ERROR_CANT_MODIFY_SIGNED_ENTRIES = 	733491;
    /// <summary>Another part with the same name is already assigned as a relationship to the signed part.</summary>
    public const int SB_OFFICE_ERROR_SIGNED_RELATIONSHIP_PART_EXISTS = 	733492;
    /// <summary>Another part with the same name is already assigned as a signed part.</summary>
    public const int SB_OFFICE_ERROR_SIGNED_PART_EXISTS = 	733493;
    /// <summary>Can't sign specified package entry because an entry with the same name is already assigned.</summary>
    public const int SB_OFFICE_ERROR_SIGNED_ENTRY_EXISTS = 	733494;
    /// <summary>Certificate can't be embedded into the signature because it is already calculated and pressent with embedded certificates.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_CALCULATED_CANT_EMBED_CERTIFICATE = 	733495;
    /// <summary>Asynchronous signing has failed because there was no a signature on going.</summary>
    public const int SB_OFFICE_ERROR_CANT_COMPLETE_ASYNC_SIGN_NO_SIGNATURE = 	733510;
    /// <summary>Certificate loading has failed.</summary>
    public const int SB_OFFICE_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = 	733511;
    /// <summary>Internal error occurred during the signature processing.</summary>
    public const int SB_OFFICE_ERROR_BAD_ASYNC_STATE = 	733512;
    /// <summary>Creating failed becaused because the part already exists.</summary>
    public const int SB_OFFICE_ERROR_PART_CREATE_FAILED_EXISTS = 	733697;
    /// <summary>Part can't be created because the package is read only.</summary>
    public const int SB_OFFICE_ERROR_PART_CREATE_FAILED_READONLY = 	733698;
    /// <summary>Part can't be deleted because the package is read only.</summary>
    public const int SB_OFFICE_ERROR_PART_DELETE_FAILED_READONLY = 	733699;
    /// <summary>Part stream can't be created because the package is read only.</summary>
    public const int SB_OFFICE_ERROR_PART_STREAM_CREATE_FAILED_READONLY = 	733700;
    /// <summary>Part stream can't be deleted because the package is read only.</summary>
    public const int SB_OFFICE_ERROR_PART_STREAM_DELETE_FAILED_READONLY = 	733701;
    /// <summary>Package directory to store the package parts is not existed. The document might be corrupted.</summary>
    public const int SB_OFFICE_ERROR_PACKAGE_DIRECTORY_NOT_EXISTS = 	733702;
    /// <summary>Content types stream not found in the document. The document might be corrupted.</summary>
    public const int SB_OFFICE_ERROR_CONTENT_TYPES_STREAM_NOT_FOUND = 	733703;
    /// <summary>ODF manifest stream not found in the document. The document might be not an OpenDocument or might be corrupted.</summary>
    public const int SB_OFFICE_ERROR_MANIFEST_STREAM_NOT_FOUND = 	733704;
    /// <summary>ODF mimetype stream not found in the document. The document might be not an OpenDocument or might be corrupted.</summary>
    public const int SB_OFFICE_ERROR_MIMETYPE_STREAM_NOT_FOUND = 	733705;
    /// <summary>Package part stream can't be opened for writing because another stream is open.</summary>
    public const int SB_OFFICE_ERROR_STREAM_OPEN_FOR_WRITING_FAILED = 	733706;
    /// <summary>Stream can't be created because another stream with the same name already exist.</summary>
    public const int SB_OFFICE_ERROR_STREAM_EXISTS = 	733707;
    /// <summary>Package already has a part with the specified name.</summary>
    public const int SB_OFFICE_ERROR_DUPLICATE_PART = 	733708;
    /// <summary>Interleaved part stream can't be returned because the part may not be interleaved.</summary>
    public const int SB_OFFICE_ERROR_INTERLEAVED_PART_STREAM_GET_FAILED = 	733709;
    /// <summary>Output buffer has no enough space to store an output portion.</summary>
    public const int SB_OFFICE_ERROR_OUTPUT_BUFFER_TOO_SMALL = 	733953;
    /// <summary>Attempt to read a value has failed.</summary>
    public const int SB_OFFICE_ERROR_VALUE_READ_FAILED = 	733954;
    /// <summary>Attempt to write a value has failed.</summary>
    public const int SB_OFFICE_ERROR_VALUE_WRITE_FAILED = 	733955;
    /// <summary>Stream object is not specified.</summary>
    public const int SB_OFFICE_ERROR_NO_STREAM_PARAMETER = 	733956;
    /// <summary>This error can occur when reserved fields is in use.</summary>
    public const int SB_OFFICE_ERROR_INVALID_RESERVED_VALUE = 	733957;
    /// <summary>This error can occur when an invalid fearutes identifier is found in the the document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACES_FEATURE_IDENTIFIER = 	733958;
    /// <summary>ReaderVersion is not equal to 0x00000001.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACES_READER_VERSION = 	733959;
    /// <summary>The header length value of the DataSpaceMap entry is incorrect.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_MAP_HEADER_LENGTH = 	733960;
    /// <summary>The length of a mapping entry is not equal to the value specified in the mapping entry header.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_MAP_ENTRY_LENGTH = 	733961;
    /// <summary>The header length value of the DataSpaceDefinition entry is incorrect.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DATA_SPACE_DEFINITION_HEADER_LENGTH = 	733962;
    /// <summary>An EncryptionHeader element has extra data within its fixed-length member fields when the extra data do not align to 4 bytes.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_SIZE_EXTRA = 	733963;
    /// <summary>Invalid length in the EncryptionHeaderSize of the EncryptionInfo stream.</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTION_HEADER_LENGTH = 	733964;
    /// <summary>Invalid encryption verifier salt length is found in the EncryptionInfo stream of the document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_BIN_ENCRYPTION_VERIFIER_SALT_SIZE = 	733965;
    /// <summary>This error can occur when an EncryptedStreamName field is not in the range [64, 255].</summary>
    public const int SB_OFFICE_ERROR_INVALID_ENCRYPTED_STREAM_NAME_LENGTH = 	733966;
    /// <summary>Invalid certificate info size value in the SigInfoSize of the encryption information stream of protected document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_SIZE = 	733967;
    /// <summary>Invalid certificate info version value in the fVerifiedSigning of the encryption information stream of protected document.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_VERSION = 	733968;
    /// <summary>The total size of SigInfoSize, SerializedCertStoreInfo, fVerifiedSigning, cbSignerNameBlock and SignerNameBlock fields exceeds the value of SigInfoSize.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_SIGNER_NAME_LENGTH = 	733969;
    /// <summary>The total size of SigInfoSize, SerializedCertStoreInfo, fVerifiedSigning, cbSignerNameBlock, SignerNameBlock, cbIssuerNameBlock, IssuerNameBlock and OtherCertInfo fields exceeds the value of SigInfoSize.</summary>
    public const int SB_OFFICE_ERROR_INVALID_CERTIFICATE_INFO_ISSUER_NAME_LENGTH = 	733970;
    /// <summary>Invalid CertificateStore info version value in the Version field of the Cert store.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DOC_SIG_SERIALIZED_CERT_STORE_VERSION = 	733971;
    /// <summary>Invalid CertificateStore info file type value in the FileType field of the Cert store.</summary>
    public const int SB_OFFICE_ERROR_INVALID_DOC_SIG_SERIALIZED_CERT_STORE_FILE_TYPE = 	733972;
    /// <summary>The sum of (cbCert + padding) attribute values of cert store blocks contained in the IntermediateCertificates field exceeds the value of CertEmbeddedLength.</summary>
    public const int SB_OFFICE_ERROR_INVALID_INTERMEDIATE_CERTIFICATES_STORE_SIZE = 	733973;
    /// <summary>The 4 byte unsigned integers of the recType is incorrect.</summary>
    public const int SB_OFFICE_ERROR_INVALID_END_ELEMENT_MARKER_ENTRY = 	733974;
    /// <summary>This error occurs when the header.recVer and header.recType fields are incorrect values, or the rgPersistDirEntry field has less than one element.</summary>
    public const int SB_OFFICE_ERROR_INVALID_PERSIST_DIRECTORY_ENTRY = 	733975;
    /// <summary>The record size is incorrect or has an often occured alignment.</summary>
    public const int SB_OFFICE_ERROR_INVALID_RECORD_SIZE = 	733976;
    /// <summary>Logical item suffix name must be an NCName, as defined by the W3C XML recommendation.</summary>
    public const int SB_OFFICE_ERROR_INVALID_LOGICAL_ITEM_SUFFIX_NAME = 	734209;
    /// <summary>Element has invalid child element or has no required element.</summary>
    public const int SB_OFFICE_ERROR_INVALID_XML_ELEMENT = 	734210;
    /// <summary>No required XML element is supplied.</summary>
    public const int SB_OFFICE_ERROR_NO_XML_ELEMENT_PARAMETER = 	734211;
    /// <summary>No required XML document is supplied.</summary>
    public const int SB_OFFICE_ERROR_NO_XML_DOCUMENT_PARAMETER = 	734212;
    /// <summary>Key encrytor element contains invalid attributes or has no required one.</summary>
    public const int SB_OFFICE_ERROR_INVALID_KEY_ENCRYPTOR_XML_ELEMENT = 	734213;
    /// <summary>A certificate requires optional values at this storage version.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_INFO_V1_NO_REQUIRED_ELEMENT = 	734214;
    /// <summary>All numeric values must be non-negative integers.</summary>
    public const int SB_OFFICE_ERROR_NEGATIVE_INTEGER = 	734215;
    /// <summary>The string value is too long to save the data.</summary>
    public const int SB_OFFICE_ERROR_VERSION_STRING_TOO_LONG = 	734216;
    /// <summary>The string value is too long to save the data.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_COMMENTS_STRING_TOO_LONG = 	734217;
    /// <summary>The string value is too long to save the data.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_PROVIDER_URL_STRING_TOO_LONG = 	734218;
    /// <summary>The string value is too long to save the data.</summary>
    public const int SB_OFFICE_ERROR_SIGNATURE_TEXT_STRING_TOO_LONG = 	734219;
    /// <summary>Invalid SAML element</summary>
    public const int SB_SAML_ERROR_INVALID_DATA = 	749569;
    /// <summary>Unable to save all entity metadata to storage.</summary>
    public const int SB_SAML_ERROR_FAILED_TO_SAVE_METADATA = 	749570;
    /// <summary>Unable to load entity metadata.</summary>
    public const int SB_SAML_ERROR_BAD_METADATA = 	749571;
    /// <summary>EncryptedData or EncryptedKey element can't be decrypted.</summary>
    public const int SB_SAML_ERROR_DECRYPTION_FAILED = 	749572;
    /// <summary>Session for the specified identifier does not exist.</summary>
    public const int SB_SAML_ERROR_NO_SESSION = 	749573;
    /// <summary>An error has happened or no request is currently expected.</summary>
    public const int SB_SAML_ERROR_UNEXPECTED_REQUEST = 	749574;
    /// <summary>Metadata for the specified service provider cannot be found in the database.</summary>
    public const int SB_SAML_ERROR_SP_RECORD_NOT_FOUND = 	749575;
    /// <summary>Artifact not resolved. This error occurs when the artifact was redirected using a GET, and the artifact is not expired and has not been marked used yet.</summary>
    public const int SB_SAML_ERROR_ARTIFACT_NOT_FOUND = 	749576;
    /// <summary>The specified binding is not supportedfor this handler.</summary>
    public const int SB_SAML_ERROR_BINDING_UNSUPPORTED = 	749577;
    /// <summary>The specified entity ID is not known to policy or to the replying party.</summary>
    public const int SB_SAML_ERROR_SP_UNKNOWN = 	749578;
    /// <summary>The element requires signing.</summary>
    public const int SB_SAML_ERROR_SIGNATURE_REQUIRED = 	749579;
    /// <summary>The signature cannot be verified or is invalid.</summary>
    public const int SB_SAML_ERROR_SIGNATURE_NOT_VALID = 	749580;
    /// <summary>There is no active request.</summary>
    public const int SB_SAML_ERROR_REQUEST_ERROR = 	749581;
    /// <summary>Authentication process was cancelled by user.</summary>
    public const int SB_SAML_ERROR_USER_CANCELLED = 	749582;
    /// <summary>The ID is unknown or invalid to the authority.</summary>
    public const int SB_SAML_ERROR_DESTINATION_UNKNOWN = 	749583;
    /// <summary>The resolver does not have sufficient configuration to fulfill the request.</summary>
    public const int SB_SAML_ERROR_CONFIGURATION_INCOMPLETE = 	749584;
    /// <summary>Requested policy cannot be satisfied, because the Active Profile doesn't support the requested policy. </summary>
    public const int SB_SAML_ERROR_UNSUPPORTED_POLICY = 	749585;
    /// <summary>Specified authentication ID is invalid or expired.</summary>
    public const int SB_SAML_ERROR_AUTH_ERROR = 	749586;
    /// <summary>An internal error has been occurred.</summary>
    public const int SB_SAML_ERROR_INTERNAL_ERROR = 	749587;
    /// <summary>Unknown error have been occurred.</summary>
    public const int SB_SAML_ERROR_GENERAL_ERROR = 	749588;
    /// <summary>The principal name couldn't be identified.</summary>
    public const int SB_SAML_ERROR_PRINCIPAL_UNKNOWN = 	749589;
    /// <summary>The source application is unknown.</summary>
    public const int SB_SAML_ERROR_SOURCE_UNKNOWN = 	749590;
    /// <summary>The specified attribute is unknown.</summary>
    public const int SB_SAML_ERROR_ATTRIBUTE_UNKNOWN = 	749591;
    /// <summary>The specified identity provider resolves identifiers locally between systems.</summary>
    public const int SB_SAML_ERROR_IDP_UNKNOWN = 	749592;
    /// <summary>An HTTP request or direct remote call to another SAML entity failed.</summary>
    public const int SB_SAML_ERROR_HTTP_REQUEST_FAILED = 	749593;
    /// <summary>Erroneous answer from the identity provider.</summary>
    public const int SB_SAML_ERROR_RESPONSE_ERROR = 	749594;
    /// <summary>Invalid parameters have been provided for a method call.</summary>
    public const int SB_SAML_ERROR_BAD_PARAMETER = 	749595;
    /// <summary>A method has been called when it was inappropriate.</summary>
    public const int SB_SAML_ERROR_UNEXPECTED_RESPONSE = 	749596;

    /*
     * SecureBlackbox Constants
     */

    /*
     * AARCHIVE Type
     */
    public const int aftUnknown = 0;
    /// <summary>
    /// The archive types are a plain sequence, not bits. aftTar | aftGzip is 4 | 2 = 6, which is
    /// aftTarBzip2, not aftTarGzip (5). Compare with ==.
    /// </summary>
    public const int aftZip = 1;
    public const int aftGzip = 2;
    public const int aftBzip2 = 3;
    public const int aftTar = 4;
    public const int aftTarGzip = 5;
    public const int aftTarBzip2 = 6;

    /*
     * In case instance of the CAdES class is based on CMS or CAdES.BES there
     * steps needed to turn it into a C-Level signature:
     * 
     *   1. Build the full certification path and store the certificates into the message;
     *   2. Obtain validation info (CRLs or OCSPs) for all the certificates and store the validation info on hand;
     *   3. Add signature timestamp and store it on hand;
     *   4. Store the stored in steps 2 and 3 validation info and timestamps into the unsent attributes of the signature.
     * 
     * Alternatively, a component may extract the inner CAdES-C signature from
     * the CAdES-X-Long signature by calling the RemoveXadesObject method and then
     * upgrade its level as desired. However, this method requires that the
     * CAdES-X-Long signature is stored in a file, and is intended for extraction
     * of the inner CAdES-C signature only.
     * 
     * For better results for each signature level you can experiment with settings
     * and signature elements you include to the signature.
     * 
     * Additional methods and signature elements might be required when fulfilling
     * particular regulations and treaties.
     */
    public const int aslUnknown = 0;       // Unknown, unrecognized or uninitialized signature object.
    /// <summary>
    /// The numbers give no ranking of signature strength. The Baseline levels 2 to 5 come before
    /// aslBES (6), and each Extended form (17 to 28) sits far from its base level. Compare levels
    /// by name; don't use &lt; or &gt; to decide whether one level is higher.
    /// </summary>
    public const int aslGeneric = 1;       // Generic CMS structure but no ETSI TS 101 733 elements.
    public const int aslBaselineB = 2;       // Baseline B ETSI TS 103 173 Basic.
    public const int aslBaselineT = 3;       // Baseline T ETSI TS 103 173 Time.
    public const int aslBaselineLT = 4;       // Baseline LT ETSI TS 103 173 Long Term.
    public const int aslBaselineLTA = 5;       // Baseline LTA ETSI TS 103 173 Long Term Archive.
    public const int aslBES = 6;       // Basic Electronic Signature level.
    public const int aslEPES = 7;       // Extended Policy-based Electronic Signature level.
    public const int aslT = 8;       // Contains all attributes required by BES and a signature timestamp by a Trusted Authority.
    public const int aslC = 9;       // Contains all attributes required by ES-T and references CRLRefs and OCSPRefs.
    public const int aslX = 10;       // Contains all attributes required by ES-C and validation data references to the complete chain of certificates already included into the signature.
    public const int aslXType1 = 11;       // Contains all attributes required by ES-C and validation data references to CRLs and OCSPResponses.
    public const int aslXType2 = 12;       // Contains all attributes required by ES-C and validation data references to an empty structure.
    public const int aslXL = 13;       // Contains all attributes required by ES-X and the complete validation data for all the certificates and their dependencies already included into the signature.
    public const int aslXLType1 = 14;       // Contains all attributes required by ES-X and the complete validation data including both CRLs and OCSPResponses.
    public const int aslXLType2 = 15;       // Contains all attributes required by ES-X and empty validation data structures of type 2.
    public const int aslA = 16;       // Provides a long term evidence of signature existence, by incorporating in addition to ES-X-L, complete validation data for the signer’s signing certificate, all the CA certificates and their relevant CRLs or OCSPs.
    public const int aslExtendedBES = 17;       // Extends asBES by including a potentially long chain of signature policy qualifiers.
    public const int aslExtendedEPES = 18;       // Extends asEPES by including a potentially long chain of signature policy qualifiers.
    public const int aslExtendedT = 19;       // Extends asT by including a potentially long chain of signature policy qualifiers.
    public const int aslExtendedC = 20;       // Extends asC by including a potentially long chain of signature policy qualifiers.
    public const int aslExtendedX = 21;       // Extends asX by including a potentially long chain of signature policy qualifiers.
    public const int aslExtendedXType1 = 22;       // Extends asXType1 level by including the full chain of signature policy qualifiers.
    public const int aslExtendedXType2 = 23;       // Extends asXType2 level by including the full chain of signature policy qualifiers.
    public const int aslExtendedXLong = 24;       // Extends asXL level by including the full chain of signature policy qualifiers.
    public const int aslExtendedXL = 25;       // Extends asXLType1 level by including the full chain of signature policy qualifiers.
    public const int aslExtendedXLType1 = 26;       // Extends ES-XL level by including the full chain of signature policy qualifiers.
    public const int aslExtendedXLType2 = 27;       // Extends ES-XLType2 level by including the full chain of signature policy qualifiers.
    public const int aslExtendedA = 28;       // Extends asA level by including the full chain of signature policy qualifiers.
    /// <summary>
    /// The values 29 to 32 continue after aslExtendedA (28). They are not in the 2 to 5 Baseline
    /// range, so a check for Baseline levels by range misses them.
    /// </summary>
    public const int aslBaselineExtendedB = 29;
    public const int aslBaselineExtendedT = 30;
    public const int aslBaselineExtendedLT = 31;
    public const int aslBaselineExtendedLTA = 32;

    /* 
     * AttributeCertificate Revocation
     */

    public const int acrInsert = 0;
    /// <summary>
    /// acrInsert is 0, so an unset field selects insert. The values run 0 to 3 and are
    /// alternatives, not flags.
    /// </summary>
    public const int acrIgnore = 1;
    public const int acrReplace = 2;
    public const int acrError = 3;

    /// <summary>
    /// This set uses the same words as the acr set but shifted down by one: tcrIgnore is 0 where
    /// acrIgnore is 1. A value passed across by number changes meaning; for example, acrReplace (2)
    /// is tcrError.
    /// </summary>
    public const int tcrIgnore = 0;
    public const int tcrReplace = 1;
    public const int tcrError = 2;

    /*
     * CAdES Errors
     */
    public const int cerrUnknown = 0x0001;
    /// <summary>
    /// These are bit flags to be ORed into one mask. cerrUnknown is the bit 0x0001, not 0, so an
    /// empty mask (0) has no error set, while cerrUnknown is an error of its own.
    /// </summary>
    public const int cerrNoMessageDigest = 0x0002;
    public const int cerrNoContentType = 0x0004;
    public const int cerrNoSigningCertificate = 0x0008;
    public const int cerrNoSignaturePolicy = 0x0010;
    public const int cerrNoSignatureTimestamp = 0x0020;
    public const int cerrNoCertificateReferences = 0x0040;
    public const int cerrNoRevocationReferences = 0x0080;
    public const int cerrNoCertificateValues = 0x0100;
    public const int cerrNoRevocationValues = 0x0200;
    public const int cerrNoTimestampedValidationData = 0x0400;
    public const int cerrNoArchivalTimestamp = 0x0800;
    public const int cerrUnexpectedValidationElements = 0x1000;
    public const int cerrMissingValidationElements = 0x2000;
    public const int cerrInvalidATSHashIndex = 0x4000;
    public const int cerrNoSigningTime = 0x8000;
    /// <summary>
    /// 0x10000 is bit 16, so a mask holding this flag does not fit in 16 bits. Keep masks in an
    /// int.
    /// </summary>
    public const int cerrMisplacedSigPolicyStore = 0x10000;

    /// <summary>
    /// Both flags leave the low eight bits clear. 0x100 and 0x200 can be ORed into 0x300 to ask for
    /// both.
    /// </summary>
    public const int cukAddAttributes = 0x100;
    public const int cukUpdateAttributes = 0x200;

    /*
     * Certificate Storage Format
     */

    public const int cfmUnknown = 0;
    /// <summary>
    /// cfmUnknown is 0, so an unset format is "unknown". The formats run 1 to 7 as alternatives.
    /// </summary>
    public const int cfmDER = 1;
    public const int cfmPEM = 2;
    public const int cfmPFX = 3;
    public const int cfmSPC = 4;
    public const int cfmPVK = 5;
    public const int cfmPKCS8 = 6;
    public const int cfmNET = 7;


    /*
     * Certificate Type
     */

    public const int ctUnknown = 0;
    /// <summary>
    /// ctUnknown is 0; only certificates (1) and certificate requests (2) are defined.
    /// </summary>
    public const int ctX509Certificate = 1;
    public const int ctX509CertificateRequest = 2;

    /*
     * Key Usage Flags
     */

    public const int ckuUnknown = 0x0000;
    /// <summary>
    /// ckuUnknown (0) is the empty set. The others are single bits, tested as (usage &amp; flag) !=
    /// 0 and combined with |. For example, ckuDigitalSignature | ckuKeyEncipherment is 0x0005.
    /// </summary>
    public const int ckuDigitalSignature = 0x0001;
    public const int ckuNonRepudiation = 0x0002;
    public const int ckuKeyEncipherment = 0x0004;
    public const int ckuDataEncipherment = 0x0008;
    public const int ckuKeyAgreement = 0x0010;
    public const int ckuKeyCertSign = 0x0020;
    public const int ckuCRLSign = 0x0040;
    public const int ckuEncipherOnly = 0x0080;
    public const int ckuDecipherOnly = 0x0100;
    public const int ckuServerAuthentication = 0x0200;
    public const int ckuClientAuthentication = 0x0400;
    public const int ckuCodeSigning = 0x0800;
    public const int ckuEmailProtection = 0x1000;
    public const int ckuTimeStamping = 0x2000;
    public const int ckuOCSPSigning = 0x4000;
    public const int ckuSmartCardLogon = 0x8000;
    public const int ckuKeyPurposeClientAuth = 0x10000;
    /// <summary>
    /// 0x20000 is bit 17, and ckuKeyPurposeClientAuth is bit 16. Storing the mask in 16 bits drops
    /// both.
    /// </summary>
    public const int ckuKeyPurposeKDC = 0x20000;
    /*
     * Certificate Algorithms
     */

    public const string SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION = "rsaEncryption";                
    /// <summary>
    /// The MD2, MD5 and SHA-1 RSA names use lowercase "with", while the SHA-2 names below use
    /// "With". Where names are compared ordinally, the exact case must be kept.
    /// </summary>
    public const string SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION = "md2withRSAEncryption";              
    public const string SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION = "md5withRSAEncryption";              
    public const string SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION = "sha1withRSAEncryption";             
    public const string SB_CERT_ALGORITHM_ID_DSA = "id-dsa";                       
    public const string SB_CERT_ALGORITHM_ID_DSA_SHA1 = "id-dsa-with-sha1";               
    public const string SB_CERT_ALGORITHM_DH_PUBLIC = "dhpublicnumber";                 
    /// <summary>
    /// The capitalised "With" starts here and runs through sha512; the whirlpool name later uses it
    /// as well.
    /// </summary>
    public const string SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION = "sha224WithRSAEncryption";        
    public const string SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION = "sha256WithRSAEncryption";        
    public const string SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION = "sha384WithRSAEncryption";        
    public const string SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION = "sha512WithRSAEncryption";        
    public const string SB_CERT_ALGORITHM_ID_RSAPSS = "id-RSASSA-PSS";                
    public const string SB_CERT_ALGORITHM_ID_RSAOAEP = "id-RSAES-OAEP";                
    public const string SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160 = "ripemd160withRSA";           
    public const string SB_CERT_ALGORITHM_ID_ELGAMAL = "elGamal";                  
    public const string SB_CERT_ALGORITHM_SHA1_ECDSA = "ecdsa-with-SHA1";               
    public const string SB_CERT_ALGORITHM_RECOMMENDED_ECDSA = "ecdsa-recommended";            
    public const string SB_CERT_ALGORITHM_SHA224_ECDSA = "ecdsa-with-SHA224";             
    public const string SB_CERT_ALGORITHM_SHA256_ECDSA = "ecdsa-with-SHA256";             
    public const string SB_CERT_ALGORITHM_SHA384_ECDSA = "ecdsa-with-SHA384";             
    public const string SB_CERT_ALGORITHM_SHA512_ECDSA = "ecdsa-with-SHA512";             
    /// <summary>
    /// "id-ecPublicKey" is the key algorithm name. It is not one of the ECDSA signature names, and
    /// there is no hash in it.
    /// </summary>
    public const string SB_CERT_ALGORITHM_EC = "id-ecPublicKey";                  
    public const string SB_CERT_ALGORITHM_SPECIFIED_ECDSA = "ecdsa-specified";             
    public const string SB_CERT_ALGORITHM_GOST_R3410_1994 = "id-GostR3410-94";             
    public const string SB_CERT_ALGORITHM_GOST_R3410_2001 = "id-GostR3410-2001";            
    public const string SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994 = "id-GostR3411-94-with-GostR3410-94";        
    public const string SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001 = "id-GostR3411-94-with-GostR3410-2001";     
    public const string SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN = "ecdsa-plain-SHA1";            
    public const string SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN = "ecdsa-plain-SHA224";          
    public const string SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN = "ecdsa-plain-SHA256";          
    public const string SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN = "ecdsa-plain-SHA384";          
    public const string SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN = "ecdsa-plain-SHA512";          
    public const string SB_CERT_ALGORITHM_RIPEMD160_ECDSA_PLAIN = "ecdsa-plain-RIPEMD160";       
    public const string SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION = "whirlpoolWithRSAEncryption";     
    public const string SB_CERT_ALGORITHM_ID_DSA_SHA224 = "id-dsa-with-sha224";            
    public const string SB_CERT_ALGORITHM_ID_DSA_SHA256 = "id-dsa-with-sha256";            
    public const string SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-sha3-224";  
    public const string SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-sha3-256";  
    public const string SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-sha3-384";  
    public const string SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-sha3-512";  
    public const string SB_CERT_ALGORITHM_SHA3_224_ECDSA = "id-ecdsa-with-sha3-224";            
    public const string SB_CERT_ALGORITHM_SHA3_256_ECDSA = "id-ecdsa-with-sha3-256";            
    public const string SB_CERT_ALGORITHM_SHA3_384_ECDSA = "id-ecdsa-with-sha3-384";            
    public const string SB_CERT_ALGORITHM_SHA3_512_ECDSA = "id-ecdsa-with-sha3-512";            
    public const string SB_CERT_ALGORITHM_SHA3_224_ECDSA_PLAIN = "id-ecdsa-plain-with-sha3-224";      
    public const string SB_CERT_ALGORITHM_SHA3_256_ECDSA_PLAIN = "id-ecdsa-plain-with-sha3-256";      
    public const string SB_CERT_ALGORITHM_SHA3_384_ECDSA_PLAIN = "id-ecdsa-plain-with-sha3-384";      
    public const string SB_CERT_ALGORITHM_SHA3_512_ECDSA_PLAIN = "id-ecdsa-plain-with-sha3-512";      
    public const string SB_CERT_ALGORITHM_ID_DSA_SHA3_224 = "id-dsa-with-sha3-224";        
    public const string SB_CERT_ALGORITHM_ID_DSA_SHA3_256 = "id-dsa-with-sha3-256";        
    public const string SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2s128";  
    public const string SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2s160";  
    public const string SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2s224";  
    public const string SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2s256";  
    public const string SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2b160";  
    public const string SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2b256";  
    public const string SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2b384";  
    public const string SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION = "id-rsassa-pkcs1-v1_5-with-blake2b512";  
    public const string SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA = "id-ecdsa-with-blake2s128";           
    public const string SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA = "id-ecdsa-with-blake2s160";           
    public const string SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA = "id-ecdsa-with-blake2s224";           
    public const string SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA = "id-ecdsa-with-blake2s256";           
    public const string SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA = "id-ecdsa-with-blake2b160";           
    public const string SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA = "id-ecdsa-with-blake2b256";           
    public const string SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA = "id-ecdsa-with-blake2b384";           
    public const string SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA = "id-ecdsa-with-blake2b512";           
    public const string SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2s128";     
    public const string SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2s160";     
    public const string SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2s224";     
    public const string SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2s256";     
    public const string SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2b160";     
    public const string SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2b256";     
    public const string SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2b384";     
    public const string SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA_PLAIN = "id-ecdsa-plain-with-blake2b512";     
    public const string SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224 = "id-dsa-with-blake2s224";       
    public const string SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256 = "id-dsa-with-blake2s256";       
    public const string SB_CERT_ALGORITHM_EDDSA_ED25519 = "id-Ed25519";                
    public const string SB_CERT_ALGORITHM_EDDSA_ED448 = "id-Ed448";                  
    public const string SB_CERT_ALGORITHM_EDDSA_ED25519_PH = "id-Ed25519ph";               
    public const string SB_CERT_ALGORITHM_EDDSA_ED448_PH = "id-Ed448ph";                
    public const string SB_CERT_ALGORITHM_EDDSA = "id-EdDSA";                     
    public const string SB_CERT_ALGORITHM_EDDSA_SIGNATURE = "id-EdDSA-sig";                
    public const string SB_CERT_ALGORITHM_MLDSA_44 = "id-ml-dsa-44";                   
    public const string SB_CERT_ALGORITHM_MLDSA_65 = "id-ml-dsa-65";                   
    public const string SB_CERT_ALGORITHM_MLDSA_87 = "id-ml-dsa-87";                   
    public const string SB_CERT_ALGORITHM_HASH_MLDSA_44_SHA512 = "id-hash-ml-dsa-44-with-sha512";  
    public const string SB_CERT_ALGORITHM_HASH_MLDSA_65_SHA512 = "id-hash-ml-dsa-65-with-sha512";  
    public const string SB_CERT_ALGORITHM_HASH_MLDSA_87_SHA512 = "id-hash-ml-dsa-87-with-sha512";  
    public const string SB_CERT_ALGORITHM_MLKEM_512 = "id-ml-kem-512";                    
    public const string SB_CERT_ALGORITHM_MLKEM_768 = "id-ml-kem-768";                    
    public const string SB_CERT_ALGORITHM_MLKEM_1024 = "id-ml-kem-1024";                   


    /*
     * Certificate Storage Location
     */

    public const string cslUnspecified = "unspecified";
    /// <summary>
    /// The location names are lowercase text. Where compared ordinally they must be passed exactly
    /// as written.
    /// </summary>
    public const string cslMemory = "memory";
    public const string cslFile = "file";
    public const string cslSystem = "system";
    public const string cslPKCS11 = "pkcs11";
    public const string cslKMIP = "kmip";
    public const string cslApple = "apple";
    public const string cslJava = "java";

    /*
     * Certificate Format
     */
    public const int kffUnknown = 0;
    /// <summary>
    /// In this set Auto is 1 and Unknown is 0, unlike ktAuto below, where Auto is 0.
    /// </summary>
    public const int kffAuto = 1;
    public const int kffDER = 2;
    public const int kffPEM = 3;
    public const int kffJSON = 4;
    /// <summary>
    /// ktAuto is 0, so an unset key type selects automatic detection.
    /// </summary>
    public const int ktAuto = 0;		
    public const int ktPublic = 1; 		
    public const int ktSecret = 2; 		
    /// <summary>
    /// cetDefault is 0, so an unset encoding selects the default.
    /// </summary>
    public const int cetDefault = 0; 	
    public const int cetBinary = 1; 	
    public const int cetBase64 = 2; 	
    public const int cetCompact = 3; 	
    public const int cetJSON = 4; 		
    /// <summary>
    /// cvtValid is 0, the default of an int. A field that was never assigned therefore reads as
    /// "valid", so set the result explicitly before any path can return it.
    /// </summary>
    public const int cvtValid = 0;					
    public const int cvtValidButUntrusted = 1;			
    public const int cvtInvalid = 2;					
    public const int cvtCantBeEstablished = 3;		
    /// <summary>
    /// A result mask of 0 carries no reason bits. Each reason is one bit up to 0x8000, and several
    /// can be set together.
    /// </summary>
    public const int cvrBadData = 0x0001;			
    public const int cvrRevoked = 0x0002;			
    public const int cvrNotYetValid = 0x0004;			
    public const int cvrExpired = 0x0008;			
    public const int cvrInvalidSignature = 0x0010;	
    public const int cvrUnknownCA = 0x0020;			
    public const int cvrCAUnauthorized = 0x0040;			
    public const int cvrCRLNotVerified = 0x0080;			
    public const int cvrOCSPNotVerified = 0x0100;	
    public const int cvrIdentityMismatch = 0x0200;		
    public const int cvrNoKeyUsage = 0x0400;			
    public const int cvrBlocked = 0x0800;			
    public const int cvrFailure = 0x1000;			
    public const int cvrChainLoop = 0x2000;			
    public const int cvrWeakAlgorithm = 0x4000;		
    public const int cvrUserEnforced = 0x8000;		

    /*
     * Curve Names (EC)
     */
    public const string SB_EC_SECP112R1 = "SECP112R1";
    public const string SB_EC_SECP112R2 = "SECP112R2";

    public const string SB_EC_SECP128R1 = "SECP128R1";
    public const string SB_EC_SECP128R2 = "SECP128R2";

    public const string SB_EC_SECP160K1 = "SECP160K1";
    public const string SB_EC_SECP160R1 = "SECP160R1";
    public const string SB_EC_SECP160R2 = "SECP160R2";

    public const string SB_EC_SECP192K1 = "SECP192K1";
    public const string SB_EC_SECP192R1 = "SECP192R1";

    public const string SB_EC_SECP224K1 = "SECP224K1";
    public const string SB_EC_SECP224R1 = "SECP224R1";

    public const string SB_EC_SECP256K1 = "SECP256K1";
    public const string SB_EC_SECP256R1 = "SECP256R1";

    public const string SB_EC_SECP384R1 = "SECP384R1";

    public const string SB_EC_SECP521R1 = "SECP521R1";

    public const string SB_EC_SECT113R1 = "SECT113R1";
    public const string SB_EC_SECT113R2 = "SECT113R2";

    public const string SB_EC_SECT131R1 = "SECT131R1";
    public const string SB_EC_SECT131R2 = "SECT131R2";

    public const string SB_EC_SECT163K1 = "SECT163K1";
    public const string SB_EC_SECT163R1 = "SECT163R1";
    public const string SB_EC_SECT163R2 = "SECT163R2";

    public const string SB_EC_SECT193R1 = "SECT193R1";
    public const string SB_EC_SECT193R2 = "SECT193R2";

    public const string SB_EC_SECT233K1 = "SECT233K1";
    public const string SB_EC_SECT233R1 = "SECT233R1";

    public const string SB_EC_SECT239K1 = "SECT239K1";

    public const string SB_EC_SECT283K1 = "SECT283K1";
    public const string SB_EC_SECT283R1 = "SECT283R1";

    public const string SB_EC_SECT409K1 = "SECT409K1";
    public const string SB_EC_SECT409R1 = "SECT409R1";

    public const string SB_EC_SECT571K1 = "SECT571K1";
    public const string SB_EC_SECT571R1 = "SECT571R1";

    public const string SB_EC_PRIME192V1 = "PRIME192V1";
    public const string SB_EC_PRIME192V2 = "PRIME192V2";
    public const string SB_EC_PRIME192V3 = "PRIME192V3";

    public const string SB_EC_PRIME239V1 = "PRIME239V1";
    public const string SB_EC_PRIME239V2 = "PRIME239V2";
    public const string SB_EC_PRIME239V3 = "PRIME239V3";

    public const string SB_EC_PRIME256V1 = "PRIME256V1";

    public const string SB_EC_C2PNB163V1 = "C2PNB163V1";
    public const string SB_EC_C2PNB163V2 = "C2PNB163V2";
    public const string SB_EC_C2PNB163V3 = "C2PNB163V3";

    public const string SB_EC_C2PNB176W1 = "C2PNB176W1";

    public const string SB_EC_C2TNB191V1 = "C2TNB191V1";
    public const string SB_EC_C2TNB191V2 = "C2TNB191V2";
    public const string SB_EC_C2TNB191V3 = "C2TNB191V3";
    public const string SB_EC_C2ONB191V4 = "C2ONB191V4";
    public const string SB_EC_C2ONB191V5 = "C2ONB191V5";

    public const string SB_EC_C2PNB208W1 = "C2PNB208W1";

    public const string SB_EC_C2TNB239V1 = "C2TNB239V1";
    public const string SB_EC_C2TNB239V2 = "C2TNB239V2";
    public const string SB_EC_C2TNB239V3 = "C2TNB239V3";
    public const string SB_EC_C2ONB239V4 = "C2ONB239V4";
    public const string SB_EC_C2ONB239V5 = "C2ONB239V5";

    public const string SB_EC_C2PNB272W1 = "C2PNB272W1";

    public const string SB_EC_C2PNB304W1 = "C2PNB304W1";

    public const string SB_EC_C2TNB359V1 = "C2TNB359V1";

    public const string SB_EC_C2PNB368W1 = "C2PNB368W1";

    public const string SB_EC_C2TNB431R1 = "C2TNB431R1";

    public const string SB_EC_NISTP192 = "NISTP192";
    public const string SB_EC_NISTP224 = "NISTP224";
    /// <summary>
    /// NISTP256 names the same standard curve as SECP256R1 and PRIME256V1; likewise NISTP192
    /// matches SECP192R1 and PRIME192V1, NISTP224 SECP224R1, NISTP384 SECP384R1, and NISTP521
    /// SECP521R1. String equality does not show that two names are one curve.
    /// </summary>
    public const string SB_EC_NISTP256 = "NISTP256";
    public const string SB_EC_NISTP384 = "NISTP384";
    public const string SB_EC_NISTP521 = "NISTP521";

    /// <summary>
    /// NIST B-curves match the SEC "r" binary curves: NISTB163 is SECT163R2; NISTB233, NISTB283,
    /// NISTB409 and NISTB571 are SECT233R1, SECT283R1, SECT409R1 and SECT571R1.
    /// </summary>
    public const string SB_EC_NISTB163 = "NISTB163";
    public const string SB_EC_NISTB233 = "NISTB233";
    public const string SB_EC_NISTB283 = "NISTB283";
    public const string SB_EC_NISTB409 = "NISTB409";
    public const string SB_EC_NISTB571 = "NISTB571";

    /// <summary>
    /// NIST K-curves match the SEC Koblitz curves: NISTK163 is SECT163K1, and the same holds for
    /// 233, 283, 409 and 571 with the K1 names.
    /// </summary>
    public const string SB_EC_NISTK163 = "NISTK163";
    public const string SB_EC_NISTK233 = "NISTK233";
    public const string SB_EC_NISTK283 = "NISTK283";
    public const string SB_EC_NISTK409 = "NISTK409";
    public const string SB_EC_NISTK571 = "NISTK571";

    public const string SB_EC_GOSTCPTEST = "GOSTCPTEST";
    public const string SB_EC_GOSTCPA = "GOSTCPA";
    public const string SB_EC_GOSTCPB = "GOSTCPB";
    public const string SB_EC_GOSTCPC = "GOSTCPC";
    public const string SB_EC_GOSTCPXCHA = "GOSTCPXCHA";
    public const string SB_EC_GOSTCPXCHB = "GOSTCPXCHB";

    public const string SB_EC_BRAINPOOLP160R1 = "BRAINPOOLP160R1";
    public const string SB_EC_BRAINPOOLP160T1 = "BRAINPOOLP160T1";
    public const string SB_EC_BRAINPOOLP192R1 = "BRAINPOOLP192R1";
    public const string SB_EC_BRAINPOOLP192T1 = "BRAINPOOLP192T1";
    public const string SB_EC_BRAINPOOLP224R1 = "BRAINPOOLP224R1";
    public const string SB_EC_BRAINPOOLP224T1 = "BRAINPOOLP224T1";
    public const string SB_EC_BRAINPOOLP256R1 = "BRAINPOOLP256R1";
    public const string SB_EC_BRAINPOOLP256T1 = "BRAINPOOLP256T1";
    public const string SB_EC_BRAINPOOLP320R1 = "BRAINPOOLP320R1";
    public const string SB_EC_BRAINPOOLP320T1 = "BRAINPOOLP320T1";
    public const string SB_EC_BRAINPOOLP384R1 = "BRAINPOOLP384R1";
    public const string SB_EC_BRAINPOOLP384T1 = "BRAINPOOLP384T1";
    public const string SB_EC_BRAINPOOLP512R1 = "BRAINPOOLP512R1";
    public const string SB_EC_BRAINPOOLP512T1 = "BRAINPOOLP512T1";

    public const string SB_EC_CURVE25519 = "CURVE25519";
    public const string SB_EC_CURVE448 = "CURVE448";

    /// <summary>
    /// The values start at 1, so 0 is not a valid operation status and an unset field matches none
    /// of them.
    /// </summary>
    public const int ostOk = 1;
    public const int ostNoSuchFile = 2;
    public const int ostAccessDenied = 3;
    public const int ostWriteProtect = 4;
    public const int ostUnsupported = 5;
    public const int ostInvalidParameter = 6;
    public const int ostEOF = 7;
    /// <summary>
    /// In this group and the one below, each block comment describes the constant above it, not the
    /// one below. None of the fra values is 0, so an unset int field (0) matches no action.
    /// </summary>
    public const int fraAuto = 1;
    /*
    * The component applies renaming policy, specified in the RenamePolicy property, to the file being received.
    */

    public const int fraCustom = 2;
    /*
    * The file being received is saved under the name specified in the Rename method.
    */

    public const int fraAbort = 3;
    /*
    * The file being received is not saved and an error is generated with osFileExists status code.
    */
    public const int cffoDownloadFile = 0;
    /// <summary>
    /// The operations start at 0 (download), so an unset value selects a download.
    /// </summary>
    public const int cffoUploadFile = 1;
    public const int cffoDeleteFile = 2;
    public const int cffoMakeDir = 3;
    /*
     * In case instance of the JAdES class is based on JWS or JAdES.BES
     * there are the following steps needed to turn it into a  an LT-Level signature
     * (JAdES LTV or JAdES LTV Signature):
     * 
     *   1. Build the full certification path and store the certificates into the JWS;
     *   2. Obtain validation info (CRLs or OCSPs) for all the certificates and store
     *      the validation info on hand;
     *   3. Add the validation data (for example, certificate or revocation references) and validation data values (for example, certificates, CRLs, OCSP responses);
     *      
     * Alternatively, a component may extract the inner JAdES-T signature from the
     * JAdES-B-LTV signature and then upgrade its level as desired. However, this
     * method requires that the JAdES-B-LTV signature is stored in a file, and
     * is intended for extraction of the inner JAdES-T signature only.
     */
    public const int jaslUnknown = 0;
    /// <summary>
    /// jaslUnknown..jaslBaselineLTA (0 to 5) use the same numbers as the first six asl and pasl
    /// values. There is no JAdES value above 5.
    /// </summary>
    public const int jaslGeneric = 1;	        // Generic JWS structure but no JAdES features.
    public const int jaslBaselineB = 2;	                // Baseline B JAdES structure.
    public const int jaslBaselineT = 3;			// Baseline T JAdES structure, containing a signature timestamp.
    public const int jaslBaselineLT = 4;			// Baseline LT JAdES structure, containing validation data embedded into signature.
    public const int jaslBaselineLTA = 5;			// Baseline LTA JAdES structure, containing validation data embedded into signature and a id-aa-jadesTimeStampToken.
    public const int jukAddValidationDataRefs = 0x100;                    // Enables updating validation certificate references and validation data references attributes.
    public const int jukAddValidationDataValues = 0x200;            // Enables updating validation data values attribute.
    public const int jukAddTimestampValidationData = 0x400;      // Enables updating timestamp validation data attribute.
    public const int jukAddAnyValidationData = 0x800;      // Adds non-critical attributes to the ubribemexated attributes section.
    /// <summary>
    /// javUnknown and jav111 use the same numbers as xavUnknown and xav111. A version number can be
    /// read in either set only up to 1; the JAdES set defines nothing higher.
    /// </summary>
    public const int javUnknown = 0x0000;                // Unknown validation data containers.
    public const int jav111 = 0x0001;            // XAdES-BES model (XAdES v1.1.1).
    /*
     * Hash Algorithms
     */
    public const string SB_HASH_ALGORITHM_SHA1 = "SHA1";
    public const string SB_HASH_ALGORITHM_SHA224 = "SHA224";
    public const string SB_HASH_ALGORITHM_SHA256 = "SHA256";
    public const string SB_HASH_ALGORITHM_SHA384 = "SHA384";
    public const string SB_HASH_ALGORITHM_SHA512 = "SHA512";
    public const string SB_HASH_ALGORITHM_MD2 = "MD2";
    public const string SB_HASH_ALGORITHM_MD4 = "MD4";
    public const string SB_HASH_ALGORITHM_MD5 = "MD5";
    public const string SB_HASH_ALGORITHM_RIPEMD160 = "RIPEMD160";
    public const string SB_HASH_ALGORITHM_CRC32 = "CRC32";
    public const string SB_HASH_ALGORITHM_SSL3 = "SSL3";
    public const string SB_HASH_ALGORITHM_GOST_R3411_1994 = "GOST1994";
    public const string SB_HASH_ALGORITHM_WHIRLPOOL = "WHIRLPOOL";
    public const string SB_HASH_ALGORITHM_POLY1305 = "POLY1305";
    public const string SB_HASH_ALGORITHM_SHA3_224 = "SHA3_224";
    public const string SB_HASH_ALGORITHM_SHA3_256 = "SHA3_256";
    public const string SB_HASH_ALGORITHM_SHA3_384 = "SHA3_384";
    public const string SB_HASH_ALGORITHM_SHA3_512 = "SHA3_512";
    public const string SB_HASH_ALGORITHM_BLAKE2S_128 = "BLAKE2S_128";
    public const string SB_HASH_ALGORITHM_BLAKE2S_160 = "BLAKE2S_160";
    public const string SB_HASH_ALGORITHM_BLAKE2S_224 = "BLAKE2S_224";
    public const string SB_HASH_ALGORITHM_BLAKE2S_256 = "BLAKE2S_256";
    public const string SB_HASH_ALGORITHM_BLAKE2B_160 = "BLAKE2B_160";
    public const string SB_HASH_ALGORITHM_BLAKE2B_256 = "BLAKE2B_256";
    public const string SB_HASH_ALGORITHM_BLAKE2B_384 = "BLAKE2B_384";
    public const string SB_HASH_ALGORITHM_BLAKE2B_512 = "BLAKE2B_512";
    public const string SB_HASH_ALGORITHM_SHAKE_128 = "SHAKE_128";
    public const string SB_HASH_ALGORITHM_SHAKE_256 = "SHAKE_256";
    public const string SB_HASH_ALGORITHM_SHAKE_128_LEN = "SHAKE_128_LEN";
    public const string SB_HASH_ALGORITHM_SHAKE_256_LEN = "SHAKE_256_LEN";
    /*
     * HTML Mail Format
     */
    public const int hmmFormData = 0;
    public const int hmmRelated = 1;
    /*
     * IMAP Flags
     */
    public const int imapMessageAnswered = 0x0001;
    public const int imapMessageDeleted = 0x0002;
    public const int imapMessageDraft = 0x0004;
    public const int imapMessageFlagged = 0x0008;
    public const int imapMessageRecent = 0x0010;
    public const int imapMessageSeen = 0x0020;
    public const int imapMessageForwarded = 0x0040;
    public const int imapMessageDNSent = 0x0080;
    public const int imapMessageJunk = 0x0100;
    public const int imapMessageNotJunk = 0x0200;
    public const int imapMessagePhishing = 0x0400;
    /*
     * Key Object Type
     */
    public const int otUnknown = 0;
    public const int otCertificate = 1;
    public const int otSymmetricKey = 2;
    public const int otPublicKey = 4;
    public const int otPrivateKey = 8;
    /// <summary>
    /// The HMAC names are the same text as SB_HASH_ALGORITHM_SHA1, SHA256 and SHA512. The string
    /// alone cannot tell a MAC setting from a hash setting; only the property it is stored in can.
    /// </summary>
    public const string SB_MAC_ALGORITHM_HMAC_SHA1 = "SHA1";
    public const string SB_MAC_ALGORITHM_HMAC_SHA256 = "SHA256";
    public const string SB_MAC_ALGORITHM_HMAC_SHA512 = "SHA512";
    /// <summary>
    /// paslBaselineB..paslBaselineLTA (2 to 5) use the same numbers as aslBaselineB..aslBaselineLTA
    /// and jaslBaselineB..jaslBaselineLTA. From 6 on the sets part: paslBES 6 and paslEPES 7 match
    /// aslBES and aslEPES, but paslLTV below does not match its asl counterpart.
    /// </summary>
    public const int paslUnknown = 0;
    public const int paslGeneric = 1;		// Generic PDF structure but no PAdES features
    public const int paslBaselineB = 2;		// Baseline B structure, containing a signature timestamp.
    public const int paslBaselineT = 3;		//  Baseline T structure, containing a signature timestamp.
    public const int paslBaselineLT = 4;		// Baseline LT structure, containing signature timestamp and  validation data embedded into  signature.
    public const int paslBaselineLTA = 5;		// Baseline LTA structure, containing signature timestamp and  validation data embedded into  signature and document timestamp.
    public const int paslBES = 6;		// Basic Electronic Signature level.
    public const int paslEPES = 7;		// Extended Policy-based Electronic Signature level.
    /// <summary>
    /// 8 here is paslLTV, while 8 in the CAdES set is aslT. Converting between the two sets by
    /// number alone changes the level's meaning.
    /// </summary>
    public const int paslLTV = 8;		// Long-Term Validation level.
    /// <summary>
    /// Permission bits combined with |; a mask of 0 grants none of them.
    /// </summary>
    public const int pepAnnotations = 0x0001;
    public const int pepAssemble = 0x0002;
    public const int pepExtract = 0x0004;
    public const int pepExtractAcc = 0x0008;
    public const int pepFillInForms = 0x0010;
    public const int pepHighQualityPrint = 0x0020;
    public const int pepLowQualityPrint = 0x0040;
    public const int pepModify = 0x0080;		// Modify document.
    /// <summary>
    /// PDF signature types 0 to 3. The PGP set below reuses this prefix and these numbers with
    /// other meanings.
    /// </summary>
    public const int pstUnknown = 0;
    public const int pstLegacy = 1;
    public const int pstPAdES = 2;
    public const int pstDocumentTimestamp = 3;
    /// <summary>
    /// uskDefault is 0; the kinds run 0 to 3 as alternatives.
    /// </summary>
    public const int uskDefault = 0;             // Alter fields but keep appearance streams.
    public const int uskFull = 1;             // Rasterize the field.
    public const int uskKeepField = 2;             // Hide appearance.
    public const int uskKeepAppearance = 3;             // Keep visible fields.
    /// <summary>
    /// wroUnknown (0) is no flags. The others are the powers of two 1 to 32 and combine with |. For
    /// example, wroPrint | wroReadOnly is 24.
    /// </summary>
    public const int wroUnknown = 0;	   		// Initial value for uninitialized widgets and widgets with unrecognized options.
    public const int wroNoRotate = 1;		// The PDF user interface must ignore the Rotate entry in the page dictionary and all Rotate entries in the page’s rectangle dictionaries; all renditions of this rectangle must appear at the angle specified by R.
    public const int wroNoView = 2;		// If set, do not display the rectangle if it does not belong to the set of annotations registered as being in view by the PDF consumer application; if clear, display the rectangle only if it does belong to this set.
    public const int wroNoZoom = 4;		// If set, do not scale the rectangle when the page is zoomed; if clear, scale the rectangle when the page is zoomed.
    public const int wroPrint = 8;		// If set, print the rectangle when the page is printed which needs for signatures.
    public const int wroReadOnly = 16;	// If set, do not allow the user to interact with the rectangle in any way.
    public const int wroToggleNoView = 32;	// If set, invert the interpretation of the NoView flag for any interactive events.
    /*
     * PGP Compression Algorithms and Curve Names
     */
    public const string SB_PGP_COMPRESSION_ALGORITHM_NONE = "Uncompressed";
    public const string SB_PGP_COMPRESSION_ALGORITHM_ZIP = "ZIP";
    public const string SB_PGP_COMPRESSION_ALGORITHM_ZLIB = "Zlib";
    public const string SB_PGP_COMPRESSION_ALGORITHM_BZIP2 = "Bzip2";
    public const string SB_PGP_CURVE_P256 = "P256";
    public const string SB_PGP_CURVE_P384 = "P384";
    public const string SB_PGP_CURVE_P521 = "P521";
    public const string SB_PGP_CURVE_ED25519 = "ED25519";
    /// <summary>
    /// This has the same text as SB_EC_CURVE25519, so an ordinal comparison cannot tell which set a
    /// "CURVE25519" string came from.
    /// </summary>
    public const string SB_PGP_CURVE_CURVE25519 = "CURVE25519";
    /// <summary>
    /// The PGP names drop the R1 suffix: "BRAINPOOLP256" here versus "BRAINPOOLP256R1" in the EC
    /// set. A string taken from one set does not match the other without mapping.
    /// </summary>
    public const string SB_PGP_CURVE_BRAINPOOLP256R1 = "BRAINPOOLP256";
    public const string SB_PGP_CURVE_BRAINPOOLP512R1 = "BRAINPOOLP512";
    /*
     * PGP Public Key Algorithms
     */
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_RSA = "RSA";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_RSA_ENCRYPT = "RSA-encrypt";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_RSA_SIGN = "RSA-sign";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_DSA = "DSA";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_ECDSA = "ECDSA";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_ECDH = "ECDH";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_ELGAMAL_ENCRYPT = "Elgamal-encrypt";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_ELGAMAL = "Elgamal";
    public const string SB_PGP_PUBLIC_KEY_ALGORITHM_EDDSA = "EDDSA";
    /// <summary>
    /// These reuse the pst prefix and the values 0 to 3 of the PDF signature types at
    /// pstUnknown..pstDocumentTimestamp, with other meanings. For example, 1 is pstLegacy there and
    /// pstOnePass here. Only the constant name tells which set a stored number belongs to.
    /// </summary>
    public const int pstNormal = 0;		// Extract both content and encapsulating signature.
    public const int pstOnePass = 1;		// Extract one-pass signature.
    public const int pstDetached = 2;		// Extract the detached signature.
    public const int pstCleartext = 3;		// Extract cleartext signed message.
    /*
     * PGP Symmetric Algorithms
     */
    public const string SB_PGP_SYMMETRIC_ALGORITHM_PLAINTEXT = "Plaintext";
    /// <summary>
    /// The PGP names differ from the general symmetric names in case or wording: "Idea" here
    /// against "IDEA", and "CAST5" against "CAST128". "Twofish256" has the same text in both sets.
    /// Map between the sets explicitly.
    /// </summary>
    public const string SB_PGP_SYMMETRIC_ALGORITHM_IDEA = "Idea";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_3DES = "3DES";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_CAST5 = "CAST5";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_BLOWFISH = "Blowfish";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_AES128 = "AES128";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_AES192 = "AES192";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_AES256 = "AES256";
    public const string SB_PGP_SYMMETRIC_ALGORITHM_TWOFISH256 = "Twofish256";
    /// <summary>
    /// pfiBadAlg is 0, so a zero value is a real failure reason, not "no failure". The reasons are
    /// sequential numbers, not flags.
    /// </summary>
    public const int pfiBadAlg = 0;
    public const int pfiBadMessageCheck = 1;
    public const int pfiBadRequest = 2;	// E.g. bad transaction ID.
    public const int pfiBadTime = 3;
    public const int pfiBadCertId = 4;
    public const int pfiBadDataFormat = 5;
    public const int pfiWrongAuthority = 6;
    public const int pfiIncorrectData = 7;
    public const int pfiMissingTimestamp = 8;
    public const int pfiBadPOP = 9;	// Indicates the signer of the message is unable to provide a proof of possession when one was required.
    /// <summary>
    /// psGranted is 0, so an unassigned status reads as granted. The non-zero values run 1 to 6 in
    /// order and are not bit flags.
    /// </summary>
    public const int psGranted = 0;
    public const int psGrantedWithMods = 1;
    public const int psRejection = 2;
    public const int psWaiting = 3;
    public const int psRevocationWarning = 4;	// The return value is currently set to 4.
    public const int psRevocationNotification = 5;
    public const int psKeyUpdateWarning = 6;
    /// <summary>
    /// Sequential values 0 to 19, not flags.
    /// </summary>
    public const int sqsUnknown = 0;					// Status unknown.
    public const int sqsNone = 1;					// No status info.
    public const int sqsGranted = 2;					// Qualification granted.
    public const int sqsWithdrawn = 3;					// Qualification withdrawn.
    public const int sqsSetByNationalLaw = 4;					// Qualification defined by the Member State notifying to the Commission (TSL only).]
    public const int sqsDeprecatedByNationalLaw = 5;					// Status deprecated by the Member State notifying to the Commission.
    public const int sqsRecognizedAtNationalLevel = 6;					// Recognized at national level.
    public const int sqsDeprecatedAtNationalLevel = 7;					// Deprecated at national level.
    public const int sqsUnderSupervision = 8;					// This status indicates that the service entry identified by the "Service type identifier" value meets or used to meet the applicable requirements of the Member State legislation defining the criteria that must be complied with for the provision of such a service to achieve legal recognition (either implicit or explicit), enabling a presumption of recognition of the services or the data it issues or supports, and, if appropriate, depending on available structures (e.g. service type of OCSP responders, supervision starts at the CRL_ISSUER structure level), structures, for example, descriptions of supported trust service policies.
    public const int sqsSupervisionInCessation = 9;					// This status indicates that a termination notice has been received by the supervisory body informing it of the service provider's intention to end its provision of such a service meeting the requirements indicated in the "Under supervision" status.
    public const int sqsSupervisionCeased = 10;					// This status indicates that the service provider has ceased the provision of such a service meeting the requirement indicated in the "Under supervision" status.
    public const int sqsSupervisionRevoked = 11;					// This status indicates that the service provider's provision of such a service has been revoked by the supervisory body.
    public const int sqsAccredited = 12;					// This status indicates that the service entry identified by the "Service type identifier" value meets or used to meet the applicable requirements of the Member State legislation defining a voluntary accreditation scheme that must be complied with for the provision of such a service to achieve a higher level of legal recognition (not just legal recognition) of the service (as defined, for example, aligned with EESSI WS-RA workshop outcome [8]): enabling a presumption of compliance of the services or the data it issues or supports with particular requirements.
    public const int sqsAccreditationCeased = 13;					// This status indicates that the service provider has ceased the provision of such a service meeting the requirement indicated in the "Accredited" status.
    public const int sqsAccreditationRevoked = 14;					// This status indicates that the service provider's provision of such a service has been revoked by the accreditation body.
    public const int sqsInAccordance = 15;					// This status indicates that the service entry identified by the "Service type identifier" status for the service entry being evaluated by the assessment scheme against applicable Member State specific criteria has been assessed to be conform to and complies with such criteria. For instance, where the service type relates to 'QTSP/QTST providing qualified certificates/time-stamps', it indicates that the QTSP/QTST has been onsite audited, its operations being assessed to be conform with the eIDAS Regulation (EU) No 910/2014 and relevant standards. This should be used when the status of the service entry is "Recognized at national level".
    public const int sqsExpired = 16;					// This status indicates that the service entry identified by the "Service type identifier" value was evaluated as in accordance with the applicable criteria and the validation period has expired.
    public const int sqsSuspended = 17;					// This status indicates that the service entry identified by the "Service type identifier" value is temporarily suspended, until further notice.
    public const int sqsRevoked = 18;					// This status indicates that the service entry identified by the "Service type identifier" value is no longer in accordance to the applicable criteria against which it was evaluated and its validation has been revoked. For instance, where the service type relates to "QTSP/QTST providing qualified certificates/time-stamps," it indicates that the QTSP/QTST operations are no longer assessed to be in accordance with the eIDAS Regulation (EU) No 910/2014 and the relevant standards.
    public const int sqsNotInAccordance = 19;					// This status indicates that the service entry identified by the "Service type identifier" value has been evaluated and is found not to be in accordance to the applicable criteria. For instance, where the service type relates to "QTSP/QTST providing qualified certificates/time-stamps," it indicates that the QTSP/QTST operations have been assessed and found not in accordance with the eIDAS Regulation (EU) No 910/2014 and relevant standards.
    /// <summary>
    /// rrUnknown (0) is no bits set. The reasons are single bits from 0x0001 to 0x0200 and can be
    /// combined.
    /// </summary>
    public const int rrUnknown = 0;	// Returned by certificate validator if the reason is unknown.
    public const int rrUnspecified = 0x0001;
    public const int rrKeyCompromise = 0x0002;
    public const int rrCACompromise = 0x0004;
    public const int rrAffiliationChanged = 0x0008;
    public const int rrSuperseded = 0x0010;
    public const int rrCessationOfOperation = 0x0020;
    public const int rrCertificateHold = 0x0040;
    public const int rrRemoveFromCRL = 0x0080;
    public const int rrPrivilegeWithdrawn = 0x0100;
    public const int rrAACompromise = 0x0200;
    /// <summary>
    /// Single bits to OR into a selection mask. Two further bits are the combined masks
    /// sitEmbeddedRevInfo and sitUsedRevInfo below.
    /// </summary>
    public const int sitEntity = 0x0001;						// Signer's certificate.
    public const int sitParentEntity = 0x0002;                      // Signing certificate chain.
    public const int sitTimestamps = 0x0004;						// Timestamps in the message.
    public const int sitSignatures = 0x0008;						// Countersignatures.
    public const int sitSigningChain = 0x0010;
    public const int sitEmbeddedCertificates = 0x0100;
    public const int sitEmbeddedCRLs = 0x0200;
    public const int sitEmbeddedOCSPs = 0x0400;
    /// <summary>
    /// 0x0700 is sitEmbeddedCertificates | sitEmbeddedCRLs | sitEmbeddedOCSPs (0x0100 | 0x0200 |
    /// 0x0400). Going by the numbers, this mask also selects embedded certificates, not only CRLs
    /// and OCSP responses. A new embedded kind needs a free bit in this range and an update to this
    /// mask.
    /// </summary>
    public const int sitEmbeddedRevInfo = 0x0700;                      // All embedded revocation info.
    public const int sitUsedCertificates = 0x1000;
    public const int sitUsedCRLs = 0x2000;
    public const int sitUsedOCSPs = 0x4000;
    /// <summary>
    /// 0x7000 is sitUsedCertificates | sitUsedCRLs | sitUsedOCSPs (0x1000 | 0x2000 | 0x4000). Keep
    /// it in step with those three flags whenever one of them changes.
    /// </summary>
    public const int sitUsedRevInfo = 0x7000;                      // All parent revocation info.
    public const int sitAttributes = 0x10000;
    public const int sitReferences = 0x20000;
    public const int sitSignedParts = 0x40000;
    /// <summary>
    /// svtValid is 0, so a zero-initialised result reads as a valid signature. Assign the status
    /// before any early return.
    /// </summary>
    public const int svtValid = 0;					// Signature is valid.
    public const int svtUnknown = 1;					// Validity status can't be established.
    public const int svtCorrupted = 2;					// Signature or data are corrupted.
    public const int svtSignerNotFound = 3;                      // Signer was not found.
    public const int svtFailure = 4;					// Technical problem or error stopped processing.
    public const int svtReferenceCorrupted = 5;
    /// <summary>
    /// Each authentication type is a bit up to 0x0080, so a set of types is one int.
    /// </summary>
    public const int atRhosts = 0x0001;
    public const int atPublicKey = 0x0002;
    public const int atPassword = 0x0004;
    public const int atHostbased = 0x0008;
    public const int atKeyboard = 0x0010;
    public const int atGssWithMic = 0x0020;
    public const int atGssKeyex = 0x0040;
    public const int atPublicKeyAgent = 0x0080;
    /// <summary>
    /// The values 1, 2 and 3 are alternatives even though written in hex: catReject (3) equals
    /// catAcceptOnce | catAcceptPermanently. Compare with ==.
    /// </summary>
    public const int catAcceptOnce = 0x0001;
    public const int catAcceptPermanently = 0x0002;
    public const int catReject = 0x0003;
    /// <summary>
    /// cktPrivate is 0, so an unset key kind means private.
    /// </summary>
    public const int cktPrivate = 0;
    public const int cktPublic = 1;
    /*
     * SSL Library Options
     */
    public const int cssloExpectShutdownMessage = 0x0001;
    public const int cssloOpenSSLDTLSWorkaround = 0x0002;
    public const int cssloDisableKexLengthAlignment = 0x0004;
    public const int cssloForceUseOfClientCertHashAlg = 0x0008;
    public const int cssloAutoAddServerNameExtension = 0x0010;
    public const int cssloAcceptTrustedSRPPrimesOnly = 0x0020;
    public const int cssloDisableSignatureAlgorithmsExtension = 0x0040;
    public const int cssloIntolerateHigherProtocolVersions = 0x0080;
    public const int cssloStickToPrefCertHashAlg = 0x0100;
    public const int cssloNoImplicitTLS12Fallback = 0x0200;
    public const int cssloUseHandshakeBatches = 0x0400;

    /// <summary>
    /// Each protocol version is its own bit, so several can be enabled together. For example,
    /// csbTLS12 | csbTLS13 is 0x30.
    /// </summary>
    public const int csbSSL2 = 0x0001;           // Accept SSL 2.0 connection requests.
    public const int csbSSL3 = 0x0002;           // Accept SSL 3.0 connection requests.
    public const int csbTLS1 = 0x0004;           // Accept TLS 1.0 connection requests.
    public const int csbTLS11 = 0x0008;           // Accept TLS 1.1 connection requests.
    public const int csbTLS12 = 0x0010;           // Accept TLS 1.2 connection requests.
    public const int csbTLS13 = 0x0020;           // Accept TLS 1.3 connection requests.

    /// <summary>
    /// The general symmetric names use their own spellings; for example, "IDEA" and "CAST128"
    /// differ from the PGP names "Idea" and "CAST5".
    /// </summary>
    public const string SB_SYMMETRIC_ALGORITHM_RC4 = "RC4";
    public const string SB_SYMMETRIC_ALGORITHM_DES = "DES";
    public const string SB_SYMMETRIC_ALGORITHM_3DES = "3DES";
    public const string SB_SYMMETRIC_ALGORITHM_RC2 = "RC2";
    public const string SB_SYMMETRIC_ALGORITHM_AES128 = "AES128";
    public const string SB_SYMMETRIC_ALGORITHM_AES192 = "AES192";
    public const string SB_SYMMETRIC_ALGORITHM_AES256 = "AES256";
    public const string SB_SYMMETRIC_ALGORITHM_IDENTITY = "Identity";
    public const string SB_SYMMETRIC_ALGORITHM_BLOWFISH = "Blowfish";
    public const string SB_SYMMETRIC_ALGORITHM_CAST128 = "CAST128";
    public const string SB_SYMMETRIC_ALGORITHM_IDEA = "IDEA";
    public const string SB_SYMMETRIC_ALGORITHM_TWOFISH = "Twofish";
    public const string SB_SYMMETRIC_ALGORITHM_TWOFISH128 = "Twofish128";
    public const string SB_SYMMETRIC_ALGORITHM_TWOFISH192 = "Twofish192";
    public const string SB_SYMMETRIC_ALGORITHM_TWOFISH256 = "Twofish256";
    public const string SB_SYMMETRIC_ALGORITHM_CAMELLIA = "Camellia";
    public const string SB_SYMMETRIC_ALGORITHM_CAMELLIA128 = "Camellia128";
    public const string SB_SYMMETRIC_ALGORITHM_CAMELLIA192 = "Camellia192";
    public const string SB_SYMMETRIC_ALGORITHM_CAMELLIA256 = "Camellia256";
    public const string SB_SYMMETRIC_ALGORITHM_SERPENT = "Serpent";
    public const string SB_SYMMETRIC_ALGORITHM_SERPENT128 = "Serpent128";
    public const string SB_SYMMETRIC_ALGORITHM_SERPENT192 = "Serpent192";
    public const string SB_SYMMETRIC_ALGORITHM_SERPENT256 = "Serpent256";
    public const string SB_SYMMETRIC_ALGORITHM_SEED = "SEED";
    public const string SB_SYMMETRIC_ALGORITHM_RABBIT = "Rabbit";
    /// <summary>
    /// The constant name says SYMMETRIC but the text is "Generic". Code or configuration that
    /// matches on text must use "Generic".
    /// </summary>
    public const string SB_SYMMETRIC_ALGORITHM_SYMMETRIC = "Generic";
    public const string SB_SYMMETRIC_ALGORITHM_GOST_28147_1989 = "GOST-28147-1989";
    public const string SB_SYMMETRIC_ALGORITHM_CHACHA20 = "ChaCha20";
    /// <summary>
    /// scmDefault is 0, so an unset mode is the default. The modes run 0 to 8 as alternatives.
    /// </summary>
    public const int scmDefault = 0;
    public const int scmECB = 1;
    public const int scmCBC = 2;
    public const int scmCTR = 3;
    public const int scmCFB8 = 4;
    public const int scmGCM = 5;
    public const int scmCCM = 6;
    public const int scmPoly1305 = 7;
    public const int scmOCB = 8;
    /// <summary>
    /// scpNone is 0, so an unset padding setting means no padding.
    /// </summary>
    public const int scpNone = 0;
    public const int scpPKCS5 = 1;
    public const int scpANSIX923 = 2;
    /// <summary>
    /// Sequential values 0 to 16; the version notes name the XAdES version each kind belongs to.
    /// The numbers are not flags.
    /// </summary>
    public const int tstUnknown = 0;
    public const int tstLegacy = 1;
    public const int tstTrusted = 2;
    public const int tstGeneric = 3;		// RFC3161
    public const int tstESC = 4;		// XAdES-T, RFC5544
    public const int tstContent = 5;		// CAdES-T
    public const int tstCertsAndCRLs = 6;
    public const int tstArchive = 7;		// v1.1.1
    public const int tstArchive2 = 8;		// v1.2.2
    public const int tstArchive3 = 9;		// v1.3.2+
    public const int tstIndividualDataObjects = 10;		// v1.3.2+
    public const int tstAllDataObjects = 11;		// v1.3.2+
    public const int tstSignature = 12;		// v1.3.2+
    public const int tstRefsOnly = 13;		// v1.3.2+
    public const int tstSigAndRefs = 14;		// v1.3.2+
    public const int tstSignedData = 15;		// v1.3.2+
    public const int tstArchive141 = 16;		// v1.4.1
    /*
    * XAdES Enforcement Flags
    */

    public const int xceUnknown = 0x0001;
    public const int xceInconsistentSigningCertificate = 0x0010;

    /// <summary>
    /// These four flags use the same bits as jukAddValidationDataRefs..jukAddAnyValidationData
    /// (0x100 to 0x800). The first two also match cukAddAttributes and cukUpdateAttributes, so a
    /// mask of these bits reads the same in all three sets.
    /// </summary>
    public const int xukAddValidationDataRefs = 0x100;
    public const int xukAddValidationDataValues = 0x200;
    public const int xukAddTimestampValidationData = 0x400;
    public const int xukAddAnyValidationData = 0x800;

    /// <summary>
    /// The XAdES versions are sequential numbers written in hex, not flags. xav132 (3) equals
    /// xav111 | xav122, so a bit test for xav111 also matches xav132. Compare with ==.
    /// </summary>
    public const int xavUnknown = 0x0000;
    public const int xav111 = 0x0001;
    public const int xav122 = 0x0002;
    public const int xav132 = 0x0003;
    public const int xav141 = 0x0004;

    public const string SB_XML_ENCRYPTION_ALGORITHM_RC4 = "RC4";
    public const string SB_XML_ENCRYPTION_ALGORITHM_DES = "DES";
    public const string SB_XML_ENCRYPTION_ALGORITHM_3DES = "3DES";
    public const string SB_XML_ENCRYPTION_ALGORITHM_AES128 = "AES128";
    public const string SB_XML_ENCRYPTION_ALGORITHM_AES192 = "AES192";
    public const string SB_XML_ENCRYPTION_ALGORITHM_AES256 = "AES256";
    public const string SB_XML_ENCRYPTION_ALGORITHM_CAMELLIA128 = "Camellia128";
    public const string SB_XML_ENCRYPTION_ALGORITHM_CAMELLIA192 = "Camellia192";
    public const string SB_XML_ENCRYPTION_ALGORITHM_CAMELLIA256 = "Camellia256";
    public const string SB_XML_ENCRYPTION_ALGORITHM_SEED = "SEED";
    /*
     * LDAP Service Type
     */
    public const int stUbribemexated = 0;
    public const int stUser = 1;
    public const int stAdministrator = 2;
    /// <summary>
    /// veaAuto is 0 and is the value an unset field takes.
    /// </summary>
    public const int veaAuto = 0;		        // Performs each step of verification even if some intermediate checks have failed.
    public const int veaContinue = 1;		        // Performs each step of verification unless some critical error encountered.
    public const int veaReject = 2;		        // Verification is stopped once some check fails.
    public const int veaAcceptNow = 3;		// Accepts the certificate once found valid in the cache.
    public const int veaAbortNow = 4;		// Aborts verification of the message once some check fails.
    /// <summary>
    /// cekUnknown is 0; the kinds run 1 to 3.
    /// </summary>
    public const int cekUnknown = 0;
    public const int cekCertificate = 1;
    public const int cekCRL = 2;
    public const int cekOCSP = 3;
    /// <summary>
    /// qisBoth (3) is qisCertificate | qisTSL (1 | 2), so the values work both as a plain
    /// enumeration and as a two-bit set.
    /// </summary>
    public const int qisUnknown = 0;
    public const int qisCertificate = 1;
    public const int qisTSL = 2;
    public const int qisBoth = 3;
    /// <summary>
    /// saoUnknown is 0. Request (0x01) and response (0x02) are distinct bits that can be ORed into
    /// 0x03.
    /// </summary>
    public const int saoUnknown = 0x00;
    public const int saoRequest = 0x01;
    public const int saoResponse = 0x02;
    /// <summary>
    /// cesNotIncluded is 0, so an unset extension state means the extension is left out.
    /// </summary>
    public const int cesNotIncluded = 0;
    public const int cesCritical = 1;
    public const int cesNonCritical = 2;
    /// <summary>
    /// mtfUnknown is 0; the formats run 1 to 3.
    /// </summary>
    public const int mtfUnknown = 0;
    public const int mtfRFC5544 = 1;
    public const int mtfCMS = 2;
    public const int mtfTSPReply = 3;
    /// <summary>
    /// cssUnknown is 0; the kinds run 1 to 3.
    /// </summary>
    public const int cssUnknown = 0;
    public const int cssData = 1;
    public const int cssSignature = 2;
    public const int cssTimestamp = 3;
    /*
     * SAML Service Endpoints
     */
    public const int sssUnknown = 0;
    public const int sssMessage = 1;
    public const int sssAssertion = 2;
    public const int sssBinding = 3;
    /// <summary>
    /// spsUnknown is 0; the service kinds run 1 to 5.
    /// </summary>
    public const int spsUnknown = 0;					// Unknown service type.
    public const int spsAssertionConsumerService = 1;	// Service processing Authentication Request or Multi-Resource Attribute Query messages.
    public const int spsSingleLogoutService = 2;	// Service reacting to the issued Logout request and concluding the full logout session initiated by another service provider app.
    public const int spsArtifactResolutionService = 3;	// Service that binds artefacts coming from a SP to SAML requests and responses issued by IDP.
    public const int spsAttributeQueryService = 4;	// Service responding to attribute queries from a SP.
    public const int spsSingleSignOnService = 5;	// Service responding to requests from a SP app to authenticate a user.
    /*
     * SAML Processing Result
     */
    public const int sprUnknown = 0;				// Processing result is unknown or uninitialized.
    public const int sprSuccess = 1;				// The client was successfully authenticated and can proceed to use the resource.
    public const int sprSAMLMessage = 2;				// The SAML response or request was successfully sent back to the calling resource.
    public const int sprSignOnPage = 3;				// A redirect URL was sent back to the calling resource.
    public const int sprResource = 4;				// The request is for a resource that IDP SAML parser is prepared to handle directly and the resource was provided.
    public const int sprSAMLError = 5;				// An error related to a SAML protocol occurred.
    public const int sprTransportError = 6;				// The exchange with peer client or server failed, for example, a low level exchange error occured.
    /*
    * Message Encryption Types
    */

    public const int metUnknown = 0;
    public const int metCertEncrypted = 1;
    public const int metKeyEncrypted = 2;
    public const int metCertEncryptedAndAuthenticated = 3;
    /// <summary>
    /// stUnknown shares the st prefix and the value 0 with stUbribemexated. stPKCS1Detached (1)
    /// shares 1 with stUser, so the name decides which set a value is from.
    /// </summary>
    public const int stUnknown = 0;
    public const int stPKCS1Detached = 1;
    public const int stPKCS7Detached = 2;
    public const int stPKCS7Enveloping = 3;
    public const int stPKCS7MACDetached = 4;	// Detached MAC while digesting is done using the SHA-1 algorithm.
    public const int stPKCS7MACEnveloping = 5;	// Enveloping MAC while digesting is done using the SHA-1 algorithm.
    /// <summary>
    /// The values are sparse and follow the ZIP compression-method numbers. There is no 0x000B,
    /// 0x000D or 0x000F to 0x0011, so a value cannot be used as an array index.
    /// </summary>
    public const int acaStored = 0x0000;
    public const int acaShrunk = 0x0001;
    public const int acaReduce1 = 0x0002;
    public const int acaReduce2 = 0x0003;
    public const int acaReduce3 = 0x0004;
    public const int acaReduce4 = 0x0005;
    public const int acaImplode = 0x0006;
    public const int acaTokenizing = 0x0007;
    public const int acaDeflate = 0x0008;
    public const int acaDeflate64 = 0x0009;
    public const int acaTerseOld = 0x000A;
    public const int acaBzip2 = 0x000C;
    public const int acaLzma = 0x000E;
    public const int acaTerseNew = 0x0012;
    public const int acaLz77 = 0x0013;
    public const int acaWavPack = 0x0061;
    public const int acaPPMDv1 = 0x0062;
    /// <summary>
    /// 0x0063 is 99, the method number the ZIP format reserves for AES-encrypted entries; it is a
    /// marker, not a compression algorithm.
    /// </summary>
    public const int acaWinzipAES = 0x0063;
    /// <summary>
    /// 0xFFFF (65535) is above every other aca value, so it cannot be confused with a listed
    /// method.
    /// </summary>
    public const int acaUnknown = 0xFFFF;
    /// <summary>
    /// svfText is 0, so an unset value selects text.
    /// </summary>
    public const int svfText = 0;
    public const int svfBinary = 1;
    /// <summary>
    /// Independent option bits up to 0x0020, combined with |.
    /// </summary>
    public const int cfsoPlainLogin = 0x0001;
    public const int cfsoEncryption = 0x0002;
    public const int cfsoAuth = 0x0004;
    public const int cfsoClearControlChannel = 0x0008;
    public const int cfsoClearDataChannel = 0x0010;
    public const int cfsoEncryptedDataChannel = 0x0020;
    /// <summary>
    /// Independent policy bits; 0 enables none of them.
    /// </summary>
    public const int aspAcceptUnsignedRequests = 0x0001;             // Allow the remote end to post unsigned timestamp requests.
    public const int aspIgnorePKCS1Requests = 0x0002;             // Ignore timestamp requests those use Detached PKCS#1 messages.
    public const int aspIgnorePKCS7Requests = 0x0004;             // Ignore timestamp requests those use PKCS#7 messages.
    public const int aspIgnoreRequestTSA = 0x0008;             // Ignore TSA request sent by a client (id-aa-signatureTimeStampToken).
    public const int aspIgnoreRequestSigningTime = 0x0010;             // Ignore signing time request sent by a client (id-signingTime).
    public const int aspIgnoreRequestPKCS7Settings = 0x0020;             // Ignore PKCS#7 settings request sent by a client (with/without MAC, with/without cert).
    public const int aspAlwaysTimestampSigs = 0x0040;             // Always answer client requests with timestamps, sign data if requested by a client.
    /*
     * Error Handling
     */
    public const int ehStopOnFailure = 0x0000;
    public const int ehIgnoreErrors = 0x0001;
    public const int ehTryAllItems = 0x0002;
    /// <summary>
    /// Each method is a bit. For example, haBasic | haDigest is 0x0003, allowing both.
    /// </summary>
    public const int haBasic = 0x0001;
    public const int haDigest = 0x0002;
    public const int haNTLM = 0x0004;
    public const int haKerberos = 0x0008;
    public const int haOAuth2 = 0x0010;
    /// <summary>
    /// Independent service bits; 0 allows none.
    /// </summary>
    public const int scSFTP = 0x0001;
    public const int scShell = 0x0002;
    public const int scCommand = 0x0004;
    public const int scClientForwarding = 0x0008;
    public const int scServerForwarding = 0x0010;
    public const int cftmOverwrite = 0;
    public const int cftmSkip = 1;
    public const int cftmAppendToEnd = 2;
    public const int cftmResume = 3;
    public const int cftmOverwriteIfDiffSize = 4;
    public const int cftmSaveWithNewName = 5;
    public const int cftmRenameExistingTarget = 5;
    /// <summary>
    /// Capability bits reported together in one mask, up to 0x100; test each with &amp;.
    /// </summary>
    public const int popApopSupported = 0x01;
    public const int popExpireSupported = 0x02;
    public const int popImplementationSupported = 0x04;
    public const int popLoginDelaySupported = 0x08;
    public const int popRespCodesSupported = 0x10;
    public const int popSaslSupported = 0x20;
    public const int popTopSupported = 0x40;
    public const int popUidlSupported = 0x80;
    public const int popUserSupported = 0x100;
    /// <summary>
    /// Capability bits. smtp8BitMimeSupported is 0x0100, above the low byte, so the mask needs more
    /// than 8 bits.
    /// </summary>
    public const int smtpAuthLoginSupported = 0x01;
    public const int smtpAuthPlainSupported = 0x02;
    public const int smtpBinarySupported = 0x04;
    public const int smtpChunkingSupported = 0x08;
    public const int smtpDsnSupported = 0x10;
    public const int smtpSaslSupported = 0x20;
    public const int smtpSizeSupported = 0x40;
    public const int smtpStatusCodesSupported = 0x80;
    public const int smtp8BitMimeSupported = 0x0100;
    /// <summary>
    /// These mailbox flags reuse the low bit values of the message flags above:
    /// imapMailboxHasChildren and imapMessageAnswered are both 0x1. Keep mailbox and message masks
    /// in separate variables.
    /// </summary>
    public const int imapMailboxHasChildren = 0x1;
    public const int imapMailboxHasNoChildren = 0x2;
    public const int imapMailboxMarked = 0x4;
    public const int imapMailboxNoInferiors = 0x8;
    public const int imapMailboxNoSelect = 0x10;
    public const int imapMailboxUnmarked = 0x20;
    public const int imapMailboxNonExistent = 0x40;
    public const int imapMailboxSubscribed = 0x80;
    public const int imapMailboxRemote = 0x100;
    public const int imapMailboxAll = 0x200;
    public const int imapMailboxArchive = 0x400;
    public const int imapMailboxDrafts = 0x800;
    public const int imapMailboxFlagged = 0x1000;
    public const int imapMailboxJunk = 0x2000;
    public const int imapMailboxSent = 0x4000;
    public const int imapMailboxTrash = 0x8000;
    /// <summary>
    /// These reuse 0x1 and 0x2 once more, for server capabilities. They are unrelated to the
    /// mailbox flags above with the same values.
    /// </summary>
    public const int imapLoginDisabled = 0x1;
    public const int imapIdleSupported = 0x2;
    /// <summary>
    /// These key usages use their own bit layout, separate from the cku flags. kuKeyAgreement is
    /// 0x000800 while ckuKeyAgreement is 0x0010, so a mask built from one set cannot be tested
    /// against the other.
    /// </summary>
    public const int kuSign = 0x000001;
    public const int kuVerify = 0x000002;
    public const int kuEncrypt = 0x000004;
    public const int kuDecrypt = 0x000008;
    public const int kuWrapKey = 0x000010;
    public const int kuUnwrapKey = 0x000020;
    public const int kuExport = 0x000040;
    public const int kuMacGenerate = 0x000080;
    public const int kuMacVerify = 0x000100;
    public const int kuDeriveKey = 0x000200;
    public const int kuContentCommitment = 0x000400;
    public const int kuKeyAgreement = 0x000800;
    public const int kuCertificateSign = 0x001000;
    public const int kuCrlSign = 0x002000;
    public const int kuGenerateCryptogram = 0x004000;
    public const int kuValidateCryptogram = 0x008000;
    public const int kuTranslateEncrypt = 0x010000;
    public const int kuTranslateDecrypt = 0x020000;
    public const int kuTranslateWrap = 0x040000;
    public const int kuTranslateUnwrap = 0x080000;

    /// <summary>
    /// The block comment after each kcc constant describes that constant. kccUnavailable (5) has
    /// none. The values start at 1, so 0 is not a cancellation result.
    /// </summary>
    public const int kccCancelled = 1;
    /*
    * Asynchronous request has been cancelled successfully.
    */
    public const int kccUnableToCancel = 2;
    /*
    * Attempt to cancel asynchronous request failed. Such an error indicates
    * that no and no request with such tag was found in the list of active
    * requests.
    */
    public const int kccCompleted = 3;
    /*
    * Asynchronous request could not be cancelled because it has been already
    * completed.
    */
    public const int kccFailed = 4;
    /*
    * Asynchronous request could not be cancelled because it has been unsuccessfully
    * completed (there was a server-side or client-side error).
    */
    public const int kccUnavailable = 5;
    /*
    * SAML Binding Type
    */
    public const int csbtNone = 0;
    public const int csbtSOAP = 1;
    public const int csbtPAOS = 2;
    public const int csbtRedirect = 3;
    public const int csbtPOST = 4;
    public const int csbtArtifact = 5;
    /*
    * SAML Service Features
    */
    public const int ssfSignatureAfterIssuer = 0x00001;		// Put signature after Issuer for objects with EntityID (Descriptor) to comply with SAML Metadata Schema
    public const int ssfSignatureBeforeDescriptor = 0x00002;		// Put signature after EntityID for objects with EntityID (Descriptor) to comply with AAtonomy DTDs and XSDs
    public const int ssfKeyDataIssuerSerial = 0x00004;			// Save KeyData with IssuerSerial element
    public const int ssfKeyDataSKI = 0x00008;			// Save KeyData with SKI element
    public const int ssfKeyDataSubjectName = 0x00010;			// Save KeyData with SubjectName element
    public const int ssfKeyDataCertificate = 0x00020;			// Save KeyData with Certificate element
    public const int ssfKeyDataCRL = 0x00040;			// Save KeyData with CRL element
    public const int ssfSignAuthnRequests = 0x10000;			// Sign authentication requests
    public const int ssfSignArtifactResolveRequests = 0x20000;			// Sign Artifact Resolve requests
    public const int ssfSignLogoutRequests = 0x40000;			// Sign Logout requests
    public const int ssfSignAssertions = 0x80000;			// Sign assertions
    public const int ssfSignResponses = 0x100000;			// Sign Responses
    public const int ssfEncryptAssertions = 0x200000;			// Encrypt assertions
    /// <summary>
    /// Independent flags; for example, arfAllowCreate | arfForceAuthn is 0x03.
    /// </summary>
    public const int arfAllowCreate = 0x01;					// Indicates whether or not the identity provider may create a new identifier for the principal if none exists (value of AllowCreate attribute of NameIDPolicy element in SAML standard).
    public const int arfForceAuthn = 0x02;					// Forces the identify provider to re-authenticate the user, for example, even if they have a current valid session with the identity provider (value of ForceAuthn attribute of AuthnRequest message in SAML standard).
    public const int arfIsPassive = 0x04;					// Passive authentication occurs exactly like single sign-on, with only one difference - the authentication response is delivered in a SAML message with XML root element <paos> instead of <Response>. This is one of the ways how to authenticate a client based on pre-existing session or establish a session based on existing proof of identity, but exchange an additional PAOS message, not SSO message (value of IsPassive attribute of AuthnRequest message in SAML standard).
    /// <summary>
    /// These are version numbers, not flags. pvDefault is 0 and the rest are 3 to 6, so pv3 | pv4
    /// (7) names no version.
    /// </summary>
    public const int pvDefault = 0x0000;
    public const int pv3 = 0x0003;
    public const int pv4 = 0x0004;
    public const int pv5 = 0x0005;
    public const int pv6 = 0x0006;
    /// <summary>
    /// psNormal and psStrong reuse the ps prefix and the values 0 and 1 of psGranted and
    /// psGrantedWithMods, with unrelated meanings.
    /// </summary>
    public const int psNormal = 0x0000;
    public const int psStrong = 0x0001;
    /// <summary>
    /// The key flags fit in the low byte (0x01 to 0x20) and combine with |.
    /// </summary>
    public const int KeyFlagCertifyOtherKeys = 0x01;
    public const int KeyFlagSignData = 0x02;
    public const int KeyFlagEncryptData = 0x04;
    public const int KeyFlagEncryptStorage = 0x08;
    public const int KeyFlagSplitKey = 0x10;
    public const int KeyFlagGroupKey = 0x20;
    /// <summary>
    /// The values run 0x1001 to 0x1007 in order and are not flags: 0x1001 | 0x1002 is 0x1003, which
    /// is aceCannotCreateFile. Compare with ==.
    /// </summary>
    public const int aceExtractionFailed = 0x1001;    // The file could not be extracted due to an error. Possibly the archive is corrupted.
    public const int aceFileAlreadyExists = 0x1002;    // Destination file already exists.
    public const int aceCannotCreateFile = 0x1003;    // Failed to create destination file.
    public const int aceDirAlreadyExists = 0x1004;    // Failed to create destination path because specified name is already occupied with a file.
    public const int aceFileAlreadyAdded = 0x1005;    // An attempt to add AceBasedClass entry component first entry that has the same name has failed.
    public const int aceCRCMismatch = 0x1006;    // Checksum of the entry data is invalid, usually this is an indicator of archive corruption.
    public const int aceInvalidPassword = 0x1007;    // Invalid password or entry encryption type. Use an approprite password.
    /// <summary>
    /// auaIgnore is 0, so an unassigned action field means "ignore and continue". The values are
    /// alternatives, not flags.
    /// </summary>
    public const int auaIgnore = 0;		// Ignore the failure and continue the operation.
    public const int auaAbort = 1;		// Abort the operation.
    public const int auaRetry = 2;		// Retry the failed operation.
    public const int auaSkip = 3;		// Skip the object the operation failed with.

    /// <summary>
    /// All members are const, and C# treats them as static. They must be read through the type, as
    /// Constants.X; reading a const through an instance does not compile. An instance made with
    /// this constructor carries no data.
    /// </summary>
    public Constants() { }
  }
}

/*
 * Defines the shared vocabulary of a key vault client: enum aliases, bit flags, error codes,
 * message templates, JSON field names, URL pieces and per-cloud host templates. It also defines an
 * error type and a holder for one HTTP reply. The constants live in __Global and can be reached
 * through Unit, which inherits them. Messages are meant to be paired with an error code in
 * EElKeyVaultError, whose constructors all forward unchanged to the base error class.
 * TElKeyVaultResponse keeps a status, a reason, its own copy of the header list and a body object,
 * and frees the body and header when it is destroyed.
 */
namespace SBKeyVault {
using System;

using SBBaseClasses;
using SBStringList;
using SBUtils;

/// <summary>
/// Holds every constant as a public const, so members such as vaultKeyRSA can be used without
/// prefixing the enum type name.
/// </summary>
public class __Global {
  /// <summary>
  /// Environment selectors are plain aliases of the enum members, so they compare equal to the enum
  /// values themselves.
  /// </summary>
  public const TSBKeyVaultEnvironment vaultCloud = TSBKeyVaultEnvironment.vaultCloud;
  public const TSBKeyVaultEnvironment vaultChinaCloud = TSBKeyVaultEnvironment.vaultChinaCloud;
  public const TSBKeyVaultEnvironment vaultUSGoverment = TSBKeyVaultEnvironment.vaultUSGoverment;
  public const TSBKeyVaultEnvironment vaultGermanCloud = TSBKeyVaultEnvironment.vaultGermanCloud;
  public const TSBKeyVaultKeyType vaultKeyUnknown = TSBKeyVaultKeyType.vaultKeyUnknown;
  public const TSBKeyVaultKeyType vaultKeyRSA = TSBKeyVaultKeyType.vaultKeyRSA;
  public const TSBKeyVaultKeyType vaultKeyEC = TSBKeyVaultKeyType.vaultKeyEC;
  public const TSBKeyVaultSignatureAlgorithm vaultRS256 = TSBKeyVaultSignatureAlgorithm.vaultRS256;
  public const TSBKeyVaultSignatureAlgorithm vaultRS384 = TSBKeyVaultSignatureAlgorithm.vaultRS384;
  public const TSBKeyVaultSignatureAlgorithm vaultRS512 = TSBKeyVaultSignatureAlgorithm.vaultRS512;
  public const TSBKeyVaultSignatureAlgorithm vaultPS256 = TSBKeyVaultSignatureAlgorithm.vaultPS256;
  public const TSBKeyVaultSignatureAlgorithm vaultPS384 = TSBKeyVaultSignatureAlgorithm.vaultPS384;
  public const TSBKeyVaultSignatureAlgorithm vaultPS512 = TSBKeyVaultSignatureAlgorithm.vaultPS512;
  public const TSBKeyVaultSignatureAlgorithm vaultES256 = TSBKeyVaultSignatureAlgorithm.vaultES256;
  public const TSBKeyVaultSignatureAlgorithm vaultES256K = TSBKeyVaultSignatureAlgorithm.vaultES256K;
  public const TSBKeyVaultSignatureAlgorithm vaultES384 = TSBKeyVaultSignatureAlgorithm.vaultES384;
  public const TSBKeyVaultSignatureAlgorithm vaultES512 = TSBKeyVaultSignatureAlgorithm.vaultES512;
  public const TSBKeyVaultEncryptionAlgorithm vaultRSA1_5 = TSBKeyVaultEncryptionAlgorithm.vaultRSA1_5;
  public const TSBKeyVaultEncryptionAlgorithm vaultRSA_OAEP = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP;
  public const TSBKeyVaultEncryptionAlgorithm vaultRSA_OAEP_256 = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256;
  /// <summary>
  /// Operation flags are distinct powers of two, so a set is built with OR and tested with AND; for
  /// example, vaultSign | vaultVerify gives 4 + 8 = 12, and 12 &amp; vaultEncrypt is 0.
  /// </summary>
  public const int vaultEncrypt = 1;
  public const int vaultDecrypt = 2;
  public const int vaultSign = 4;
  public const int vaultVerify = 8;
  public const int vaultWrapKey = 16;
  public const int vaultUnwrapKey = 32;
  /// <summary>
  /// Usage flags form a second set whose values overlap the operation flags (vaultCRLSign and
  /// vaultEncrypt are both 1), so a mask only has meaning within the set it was built from. For
  /// example, vaultDigitalSignature | vaultNonRepudiation gives 8 + 256 = 264.
  /// </summary>
  public const int vaultCRLSign = 1;
  public const int vaultDataEncipherment = 2;
  public const int vaultDecipherOnly = 4;
  public const int vaultDigitalSignature = 8;
  public const int vaultEncipherOnly = 16;
  public const int vaultKeyAgreement = 32;
  public const int vaultKeyCertSign = 64;
  public const int vaultKeyEncipherment = 128;
  public const int vaultNonRepudiation = 256;
  /// <summary>
  /// The error codes below run from this base plus 1 to plus 7; for example, 28675 - 28672 = 3
  /// marks an authorization failure.
  /// </summary>
  public const int SB_KEY_VAULT_ERROR_BASE = 28672;
  public const int SB_KEY_VAULT_ERROR_INVALID_PARAMETER = 28673;
  public const int SB_KEY_VAULT_ERROR_INVALID_STATE = 28674;
  public const int SB_KEY_VAULT_ERROR_AUTHORIZATION_FAILED = 28675;
  public const int SB_KEY_VAULT_ERROR_INVALID_RESPONSE = 28676;
  public const int SB_KEY_VAULT_ERROR_SERVER_ERROR = 28677;
  public const int SB_KEY_VAULT_ERROR_OPERATION_FAILED = 28678;
  public const int SB_KEY_VAULT_ERROR_MANAGED = 28679;
  /// <summary>
  /// Messages without placeholders, passed as-is to the error constructors that take only a
  /// message.
  /// </summary>
  public const string SServerErrorNoCode = "<no code>";
  public const string SServerErrorNoDesc = "<no description>";
  public const string SEmptyServerResponse = "Empty server response received";
  public const string SInvalidDataFormat = "Invalid received data format or JSON type";
  public const string SInvalidJsonStructure = "JSON packet does not contains required fields";
  public const string SObjectNameEmpty = "Object name cannot be empty";
  public const string SObjectNameInvalid = "Object name can contain only alphanumerics and dashes";
  public const string SVaultNotOpen = "Azure Key Vault is not connected";
  public const string SVaultAlreadyOpen = "Azure Key Vault already connected";
  public const string SVaultAuthorizationFailed = "Authorization failed due to an unknown error";
  public const string SVaultNoTransport = "No transport component attached";
  public const string SVaultNoClientID = "ClientID is required";
  public const string SVaultNoClientSecret = "ClientSecret is required";
  public const string SVaultNoName = "VaultName is required";
  public const string SVaultOperationFailed = "Failed to perform operation due to unknown reason";
  public const string SVaultUnsupportedEncryptionAlgorithm = "Unsupported encryption algorithm";
  public const string SVaultUnsupportedEnvironment = "Unsupported environment specified";
  public const string SVaultUnsupportedKeyType = "Unsupported key type";
  public const string SVaultUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";
  /// <summary>
  /// Takes two format arguments, {0} and {1}.
  /// </summary>
  public const string SServerHttpErrorTemplate = "Azure Key Vault server reports the following error: {0} \"{1}\"";
  /// <summary>
  /// Takes four format arguments and splits them over three CRLF-separated lines. For example, with
  /// 404, "Not Found", "KeyNotFound" and a description, the second line reads "Code: KeyNotFound".
  /// </summary>
  public const string SServerErrorTemplate = "Azure Key Vault server reports the following error: {0} \"{1}\"\r\n" +
  "Code: {2}\r\n" +
  "Description: {3}";
  /// <summary>
  /// Takes two string arguments; the templates from here down to SUnsupportedCurveName take one
  /// argument each.
  /// </summary>
  public const string SInvalidContentType = "Invalid content type received: {0}; expected: \"{1}\" or similar";
  public const string SInvalidID = "Invalid object ID \"{0}\" - cannot extract its name";
  public const string SCannotUpdateUpdated = "Cannot update the object \"{0}\" already updated on the server; please refresh local data first";
  public const string SObjectManaged = "Object \"{0}\" is managed by Key Vault and no changes are allowed to the object";
  public const string SSecretAlreadyExists = "Secret with name \"{0}\" already exists";
  public const string SObjectNotExists = "Object with name \"{0}\" does not exist";
  /// <summary>
  /// Its {0} is a bit count, which matches the int-parameter constructor overloads of
  /// EElKeyVaultError.
  /// </summary>
  public const string SUnsupportedKeySize = "Unsupported key size: {0} bits. Supported key sizes are 2048, 3072 and 4096 bits";
  /// <summary>
  /// The curve names listed in this text are the same values as CP256, CP256K, CP384 and CP521
  /// below.
  /// </summary>
  public const string SUnsupportedCurveName = "Unsupported EC curve name: {0}. Supported curves are P-256, P-256K, P-384 and P-521";
  /// <summary>
  /// JSON property names and literal values, with a few HTTP header and content-type strings mixed
  /// in. Several constant names differ from their values, such as CExpires for "exp" and CNotBefore
  /// for "nbf".
  /// </summary>
  public const string CAlg = "alg";
  public const string CApplicationJson = "application/json";
  public const string CApplicationPkcs12 = "application/x-pkcs12";
  public const string CApplicationWwwFormUrlEncoded = "application/x-www-form-urlencoded";
  public const string CAttributes = "attributes";
  public const string CAuthorization = "authorization";
  public const string CEc = "EC";
  public const string CCer = "cer";
  public const string CCertificateNotFound = "CertificateNotFound";
  public const string CCode = "code";
  public const string CCommandPatch = "PATCH";
  public const string CContentType = "contentType";
  public const string CCreated = "created";
  public const string CCrv = "crv";
  /// <summary>
  /// The single-letter members are declared as char rather than string, so any place that needs a
  /// string must convert them first.
  /// </summary>
  public const char JwkD = 'd';
  public const string CDigest = "digest";
  public const string CDp = "dp";
  public const string CDq = "dq";
  public const char JwkE = 'e';
  public const string CEnabled = "enabled";
  public const string CError = "error";
  public const string CEs256 = "ES256";
  public const string CEs256K = "ES256K";
  public const string CEs384 = "ES384";
  public const string CEs512 = "ES512";
  public const string CExpires = "exp";
  public const string CExportable = "exportable";
  public const string CHeaderContentType = "Content-Type";
  public const string CId = "id";
  public const string CInnerError = "innererror";
  public const string CKey = "key";
  public const string CKeyNotFound = "KeyNotFound";
  public const string CKeyOps = "key_ops";
  public const string CKeyProps = "key_props";
  public const string CKeySize = "key_size";
  public const string CKeyUsage = "key_usage";
  public const string CKid = "kid";
  public const string CKty = "kty";
  public const string CManaged = "managed";
  public const string CMessage = "message";
  public const char JwkN = 'n';
  public const string CNextLink = "nextLink";
  public const string CNotBefore = "nbf";
  public const string COpDecrypt = "decrypt";
  public const string COpEncrypt = "encrypt";
  public const string COpSign = "sign";
  public const string COpUnwrapKey = "unwrapKey";
  public const string COpVerify = "verify";
  public const string COpWrapKey = "wrapKey";
  public const char JwkP = 'p';
  public const string CP256 = "P-256";
  public const string CP256K = "P-256K";
  public const string CP384 = "P-384";
  public const string CP521 = "P-521";
  public const string CPolicy = "policy";
  public const string CPs256 = "PS256";
  public const string CPs384 = "PS384";
  public const string CPs512 = "PS512";
  public const string CPwd = "pwd";
  public const char JwkQ = 'q';
  public const string CQi = "qi";
  public const string CResource = "resource";
  public const string CReuseKey = "reuse_key";
  public const string CRs256 = "RS256";
  public const string CRs384 = "RS384";
  public const string CRs512 = "RS512";
  public const string CRsa = "RSA";
  public const string CRsa1_5 = "RSA1_5";
  public const string CRsaOaep = "RSA-OAEP";
  public const string CRsaOaep256 = "RSA-OAEP-256";
  public const string CSecretNotFound = "SecretNotFound";
  public const string CSecretProps = "secret_props";
  public const string CUpdated = "updated";
  public const string CUsageCRLSign = "cRLSign";
  public const string CUsageDataEncipherment = "dataEncipherment";
  public const string CUsageDecipherOnly = "decipherOnly";
  public const string CUsageDigitalSignature = "digitalSignature";
  public const string CUsageEncipherOnly = "encipherOnly";
  public const string CUsageKeyAgreement = "keyAgreement";
  public const string CUsageKeyCertSign = "keyCertSign";
  public const string CUsageKeyEncipherment = "keyEncipherment";
  public const string CUsageNonRepudiation = "nonRepudiation";
  public const string CValue = "value";
  public const string CWwwAuthenticate = "WWW-Authenticate";
  public const char JwkX = 'x';
  public const string CX509Props = "x509_props";
  public const string CX5t = "x5t";
  public const char JwkY = 'y';
  /// <summary>
  /// URL building blocks. A request URL is formed by joining the protocol, the host, a path from
  /// the list below and the version parameter.
  /// </summary>
  public const string CKeyVaultProtocol = "https://";
  /// <summary>
  /// The version literal also appears inside CKeyVaultApiVersionParam and
  /// CKeyVaultAuthUrlPathAndParams, so all three must be edited together to change it.
  /// </summary>
  public const string CKeyVaultApiVersion = "7.1";
  public const string CKeyVaultApiVersionParam = "?api-version=7.1";
  public const string CKeyVaultCertificatesUrlPath = "/certificates";
  public const string CKeyVaultCreateUrlPath = "/create";
  public const string CKeyVaultDecryptUrlPath = "/decrypt";
  public const string CKeyVaultEncryptUrlPath = "/encrypt";
  public const string CKeyVaultImportUrlPath = "/import";
  public const string CKeyVaultKeysUrlPath = "/keys";
  public const string CKeyVaultSecretsUrlPath = "/secrets";
  public const string CKeyVaultSignUrlPath = "/sign";
  public const string CKeyVaultVerifyUrlPath = "/verify";
  /// <summary>
  /// Lists keys but limits the result to at most one entry through maxresults=1.
  /// </summary>
  public const string CKeyVaultAuthUrlPathAndParams = "/keys?api-version=7.1&maxresults=1";
  public const string CKeyVaultCloudDomain = "{0}.vault.azure.net";
  public const string CKeyVaultChinaCloudDomain = "{0}.vault.azure.cn";
  public const string CKeyVaultUSGovermentDomain = "{0}.vault.usgovcloudapi.net";
  public const string CKeyVaultGermanCloudDomain = "{0}.vault.microsoftazure.de";
  /// <summary>
  /// Appends "/oauth2/token" to whatever base is passed as {0}.
  /// </summary>
  public const string CKeyVaultAuthUrlTemplate = "{0}/oauth2/token";
}  // class __Global

/// <summary>
/// Adds no members; it only inherits every constant from __Global, so they can be reached as Unit.X
/// as well as __Global.X.
/// </summary>
public class Unit : __Global {
}  // class Unit

/// <summary>
/// Every overload passes its arguments straight to the matching base constructor, letting callers
/// combine an SB_KEY_VAULT_ERROR_* code, an optional supplementary code and one of the S* templates
/// with up to four int or string parameters.
/// </summary>
public class EElKeyVaultError : ESecureBlackboxError {

  public EElKeyVaultError(string AMessage)  : base(AMessage) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessage)  : base(AErrorCode, AMessage) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessage)  : base(AErrorCode, ASupplErrorCode, AMessage) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessage, Exception InnerException)  : base(AErrorCode, AMessage, InnerException) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)  : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, string Param1)  : base(AErrorCode, AMessageFormat, Param1) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, int Param1)  : base(AErrorCode, AMessageFormat, Param1) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, string Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, int Param1, string Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, string Param1, string Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
  }

  public EElKeyVaultError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)  : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
  }

  public EElKeyVaultError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)  : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
  }
}  // class EElKeyVaultError

/// <summary>
/// Owns both its header copy and its body object, and releases them in Destroy.
/// </summary>
public class TElKeyVaultResponse : TSBDisposableBase {

  /// <summary>
  /// Body is typed object, so the consumer has to cast it to the expected parsed type.
  /// </summary>
  protected internal object FBody;
  protected internal TElStringList FHeader;
  protected internal string FReason;
  protected internal int FStatus;

  /// <summary>
  /// Creates a response with no header and no body; both getters then return null.
  /// </summary>
  public TElKeyVaultResponse(int AStatus, string AReason)  : base()  {
    this.FStatus = AStatus;
    this.FReason = AReason;
    this.FHeader = null;
    this.FBody = null;
  }

  /// <summary>
  /// A null header stays null. Otherwise the lines are copied with Assign into a new list owned by
  /// the response, so the caller keeps ownership of the list it passed in.
  /// </summary>
  public TElKeyVaultResponse(int AStatus, string AReason, TElStringList AHeader, object ABody)  : base()  {
    this.FStatus = AStatus;
    this.FReason = AReason;
    if (AHeader == null) {
      this.FHeader = null;
    }
    else {
        this.FHeader = new TElStringList();
        this.FHeader.Assign(AHeader);
    }

    // The body is stored by reference, not copied, so it becomes owned by this response and is
    // freed in Destroy.
    this.FBody = ABody;
  }

  /// <summary>
  /// Frees the body first, then the header copy, then releases the reason string, and calls the
  /// base Destroy last.
  /// </summary>
  public override void Destroy()
  {
    object tempBody = this.FBody;
    SBUtils.__Global.FreeAndNil(ref tempBody);
    this.FBody = tempBody;
    // The header field is passed through an object local because a ref argument must match the
    // parameter type exactly; the result is cast back and stored in the field.
    object tempHeader = this.FHeader;
    SBUtils.__Global.FreeAndNil(ref tempHeader);
    this.FHeader = (TElStringList)tempHeader;
    SBUtils.__Global.ReleaseString(ref this.FReason);
    base.Destroy();
  }

  public int HttpStatus {
    get {
      return this.FStatus;
    }
  }

  public string HttpReason {
    get {
      return this.FReason;
    }
  }

  /// <summary>
  /// Returns the internal list rather than a copy, so changes made through it alter this response,
  /// and it is freed when the response is destroyed.
  /// </summary>
  public TElStringList Header {
    get {
      return this.FHeader;
    }
  }

  /// <summary>
  /// Returns the owned body object itself. Because Destroy still frees it, a caller should only use
  /// it while the response is alive.
  /// </summary>
  public object Body {
    get {
      return this.FBody;
    }
  }
}  // class TElKeyVaultResponse

}  // namespace SBKeyVault

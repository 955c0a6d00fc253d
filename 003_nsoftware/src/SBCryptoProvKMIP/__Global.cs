using System;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBX509;
using SBDateUtils;
using SBPublicKeyCrypto;
using SBKMIPConstants;
using SBCryptoProv;
using SBCryptoProvKMIP;
namespace SBCryptoProvKMIP

{
  public partial class __Global
  {
    /// <summary>TTLV encoder class.</summary>
    public const TSBKMIPCryptoEncoderType kcetTTLV = TSBKMIPCryptoEncoderType.kcetTTLV;
    /// <summary>XML encoder class.</summary>
    public const TSBKMIPCryptoEncoderType kcetXML = TSBKMIPCryptoEncoderType.kcetXML;
    /// <summary>JSON encoder class.</summary>
    public const TSBKMIPCryptoEncoderType kcetJSON = TSBKMIPCryptoEncoderType.kcetJSON;
    /// <summary>KMIP over TLS.</summary>
    public const TSBKMIPCryptoTransportType kcttTLS = TSBKMIPCryptoTransportType.kcttTLS;
    /// <summary>KMIP over HTTP.</summary>
    public const TSBKMIPCryptoTransportType kcttHTTP = TSBKMIPCryptoTransportType.kcttHTTP;
    /// <summary>Symmetric key.</summary>
    public const TSBKMIPCryptoObjectType cotSymKey = TSBKMIPCryptoObjectType.cotSymKey;
    /// <summary>Private key.</summary>
    public const TSBKMIPCryptoObjectType cotPrivKey = TSBKMIPCryptoObjectType.cotPrivKey;
    /// <summary>Public key.</summary>
    public const TSBKMIPCryptoObjectType cotPubKey = TSBKMIPCryptoObjectType.cotPubKey;
    /// <summary>Certificate.</summary>
    public const TSBKMIPCryptoObjectType cotCert = TSBKMIPCryptoObjectType.cotCert;
    /// <summary>Data.</summary>
    public const TSBKMIPCryptoObjectType cotData = TSBKMIPCryptoObjectType.cotData;
    /// <summary>Unknown object type.</summary>
    public const TSBKMIPCryptoObjectType cotUnknown = TSBKMIPCryptoObjectType.cotUnknown;
    /// <summary>The context type has not been specified.</summary>
    public const TSBKMIPCryptoContextType cctUndefined = TSBKMIPCryptoContextType.cctUndefined;
    /// <summary>Symmetric Cryptographic Operations.</summary>
    public const TSBKMIPCryptoContextType cctSymCrypto = TSBKMIPCryptoContextType.cctSymCrypto;
    /// <summary>Public Key Cryptographic Operations.</summary>
    public const TSBKMIPCryptoContextType cctPKICrypto = TSBKMIPCryptoContextType.cctPKICrypto;
    /// <summary>Hashing Operations.</summary>
    public const TSBKMIPCryptoContextType cctHash = TSBKMIPCryptoContextType.cctHash;
    /// <summary>HMAC Operations.</summary>
    public const TSBKMIPCryptoContextType cctHMAC = TSBKMIPCryptoContextType.cctHMAC;
    /// <summary>Undefined operation.</summary>
    public const TSBKMIPCryptoContextOperation ccoUndefined = TSBKMIPCryptoContextOperation.ccoUndefined;
    /// <summary>Encryption using a public key or symmetric key.</summary>
    public const TSBKMIPCryptoContextOperation ccoEncrypt = TSBKMIPCryptoContextOperation.ccoEncrypt;
    /// <summary>Decryption using a symmetric or private key.</summary>
    public const TSBKMIPCryptoContextOperation ccoDecrypt = TSBKMIPCryptoContextOperation.ccoDecrypt;
    /// <summary>Signing.</summary>
    public const TSBKMIPCryptoContextOperation ccoSign = TSBKMIPCryptoContextOperation.ccoSign;
    /// <summary>Signature verification.</summary>
    public const TSBKMIPCryptoContextOperation ccoVerify = TSBKMIPCryptoContextOperation.ccoVerify;
    /// <summary>Detached signing.</summary>
    public const TSBKMIPCryptoContextOperation ccoSignDetached = TSBKMIPCryptoContextOperation.ccoSignDetached;
    /// <summary>Detached signature verification.</summary>
    public const TSBKMIPCryptoContextOperation ccoVerifyDetached = TSBKMIPCryptoContextOperation.ccoVerifyDetached;
    /// <summary>Hashing.</summary>
    public const TSBKMIPCryptoContextOperation ccoHash = TSBKMIPCryptoContextOperation.ccoHash;
    /// <summary>
    /// Scheme names are kept as byte-array constants rather than strings.
    /// </summary>
    internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS5 = "pkcs#5";
    internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_ANSIX923 = "ansix923";
    /// <summary>
    /// Stays null until the first KMIPCryptoProvider call. After that it is only read, because that
    /// call never replaces an existing instance.
    /// </summary>
    internal static SBCryptoProv.TElCustomCryptoProvider G_KMIPCryptoProv;
    public const string SSessionNotFound = "KMIP session not found";
    public const string SObjectIsNotKey = "Object is not a key";
    public const string SUnsupportedAttribute = "Unsupported attribute";

    /// <summary>
    /// Constructs an instance of __Global.
    /// </summary>
    public __Global() :
		base()
    {
    }

    /// <summary>
    /// Returns the global instance of the TElKMIPCryptoProvider class.
    /// </summary>
    /// 
    /// <returns>
    /// Returns an instance of the global TElKMIPCryptoProvider object.
    /// </returns>
    public static SBCryptoProv.TElCustomCryptoProvider KMIPCryptoProvider()
    {
      SBCryptoProv.TElCustomCryptoProvider result = default(SBCryptoProv.TElCustomCryptoProvider);
      // The check outside the lock keeps later calls from taking the global lock once the provider
      // exists.
      if (G_KMIPCryptoProv == null)
      {
        SBUtils.__Global.AcquireGlobalLock();
        try
        {
          // This second check runs under the lock. If two threads both passed the outer check,
          // only the first one creates and registers a provider.
          if (G_KMIPCryptoProv == null)
          {
            // If the constructor throws, the field stays null and the next call tries again.
            G_KMIPCryptoProv = new TElKMIPCryptoProvider();
            // The field is assigned before registration. If registration throws, later calls still
            // return this instance and never register it again.
            SBUtils.__Global.RegisterGlobalObject(G_KMIPCryptoProv, 205, null);
          }
        }
        finally
        {
          // The lock is released in finally, so a failed construction or registration does not
          // leave other threads blocked.
          SBUtils.__Global.ReleaseGlobalLock();
        }
      }
      result = G_KMIPCryptoProv;
      return result;
    }
  }
}

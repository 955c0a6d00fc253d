using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace CertificateTools {
  // Absent ML-DSA (FIPS 204) engine CryptoFacade calls, over BouncyCastle. Keys are the raw FIPS 204
  // encodings (private: the expanded key, 2560/4032/4896 bytes; public: 1312/1952/2592 bytes), the
  // set is found from their length. Signing is hedged (fresh randomness) with an optional context of
  // at most 255 bytes. Pre-hash (HashML-DSA over a given digest) is refused: BouncyCastle only offers
  // it hashing the whole message itself.
  internal static class MlDsaEngine {
    public static byte[][] GenerateKeyPair(int parameterSet, byte[] seed) {
      MLDsaPrivateKeyParameters key = MLDsaPrivateKeyParameters.FromSeed(ForSet(parameterSet), seed);
      return new byte[][] { key.GetEncoded(), key.GetPublicKeyEncoded() };
    }

    public static byte[] Sign(byte[] privateKey, byte[] message, byte[] context, string preHash) {
      CheckPureMode(preHash, context);
      MLDsaParameters parameters = ForLength(privateKey.Length, 2560, 4032, 4896, "private");
      MLDsaSigner signer = new MLDsaSigner(parameters, false);
      signer.Init(true, new ParametersWithContext(new ParametersWithRandom(MLDsaPrivateKeyParameters.FromEncoding(parameters, privateKey), new SecureRandom()), context ?? new byte[0]));
      message = message ?? new byte[0];
      signer.BlockUpdate(message, 0, message.Length);
      return signer.GenerateSignature();
    }

    public static bool Verify(byte[] publicKey, byte[] message, byte[] context, string preHash, byte[] signature) {
      CheckPureMode(preHash, context);
      MLDsaParameters parameters = ForLength(publicKey.Length, 1312, 1952, 2592, "public");
      MLDsaSigner verifier = new MLDsaSigner(parameters, false);
      verifier.Init(false, new ParametersWithContext(MLDsaPublicKeyParameters.FromEncoding(parameters, publicKey), context ?? new byte[0]));
      message = message ?? new byte[0];
      verifier.BlockUpdate(message, 0, message.Length);
      return signature != null && verifier.VerifySignature(signature);
    }

    private static void CheckPureMode(string preHash, byte[] context) {
      if (preHash != null && preHash.Length > 0)
        throw new CryptographicException("ML-DSA pre-hash signing is not supported.");
      if (context != null && context.Length > 255)
        throw new CryptographicException("Invalid ML-DSA context length.");
    }

    private static MLDsaParameters ForSet(int parameterSet) {
      switch (parameterSet) {
        case 44: return MLDsaParameters.ml_dsa_44;
        case 65: return MLDsaParameters.ml_dsa_65;
        case 87: return MLDsaParameters.ml_dsa_87;
      }
      throw new CryptographicException("Invalid parameter set");
    }

    private static MLDsaParameters ForLength(int length, int length44, int length65, int length87, string kind) {
      if (length == length44) return MLDsaParameters.ml_dsa_44;
      if (length == length65) return MLDsaParameters.ml_dsa_65;
      if (length == length87) return MLDsaParameters.ml_dsa_87;
      throw new CryptographicException("Invalid ML-DSA " + kind + " key length.");
    }
  }
}

/*
 * Runs ML-KEM key encapsulation behind the DiffieHellman interface, with the role decided by
 * whether a private key exists. The side that called GenerateKeyPair exports its public key, takes
 * the peer's ciphertext on import, and decapsulates in ExportSharedSecret. The other side stores
 * the peer's public key on import. Its ExportPublicKey encapsulates, returns the ciphertext and
 * keeps the secret, which ExportSharedSecret then returns. Cryptographic exceptions are rewrapped
 * as NativeException.
 */
using Asn1Support;

namespace CertificateTools{
  internal class MlKemKeyExchange : DiffieHellman {
    private int parameterSet;
    private byte[] privateKey;
    private byte[] publicKey;
    private byte[] peerCiphertext;
    private byte[] sharedSecret;

    #region Public Methods

    public override byte[] ExportPublicKey() {
      if (HasKeyPair()) return publicKey;

      try {
        // Index 0 is the ciphertext and index 1 the secret. Each call encapsulates anew and
        // replaces sharedSecret, so it must run before ExportSharedSecret on this side.
        byte[][] e = CryptoFacade.EncapsulateMlKem(publicKey);
        sharedSecret = e[1];
        return e[0];
      } catch (System.Security.Cryptography.CryptographicException exc) {
        throw new NativeException((System.Exception) exc);
      }
    }

    public override byte[] ExportPaddedPublicKey() {
      return ExportPublicKey();
    }

    public override void SetPublicKey(BigIntValue e) { }

    public override void SetPeerPublicKey(BigIntValue e) { }

    public override void ComputeSharedSecret() { }

    public override byte[] ExportSharedSecret() {
      byte[] e;
      if (HasKeyPair()) {
        try {
          e = CryptoFacade.DecapsulateMlKem(privateKey, peerCiphertext);
        } catch (System.Security.Cryptography.CryptographicException exc) {
          throw new NativeException((System.Exception) exc);
        }
      } else {
        return sharedSecret;
      }

      return e;
    }
    public override byte[] ExportPaddedSharedSecret() {
      return ExportSharedSecret();
    }

    public override void ImportPeerPublicKey(byte[] e) {
      // Imported bytes are a ciphertext when a key pair exists and a public key otherwise,
      // matching the two roles.
      if (HasKeyPair()) peerCiphertext = e;
      else publicKey = e;
    }

    public void SetParameterSet(int e) { parameterSet = e; }

    #endregion

    #region Public Helpers

    public void SelectMlKemGroup(int e) {
      // Group ids 512, 513 and 514 select parameter sets 512, 768 and DefaultKeySize, while
      // RequestedSize keeps the group id.
      if (e == 512) parameterSet = 512;
      else if (e == 513) parameterSet = 768;
      else if (e == 514) parameterSet = DefaultKeySize;
      else throw new NativeException("Unknown ML-KEM group id.");
      RequestedSize = e;
    }

    public void GenerateKeyPair() {
      // Index 0 holds the private key and index 1 the public key.
      byte[][] e = CryptoFacade.GenerateMlKemKeyPair(parameterSet);
      privateKey = e[0];
      publicKey = e[1];
    }

    public bool HasKeyPair() { return privateKey != null; }

    #endregion
  }
}

using System.Security.Cryptography;

namespace Compression.Bzip2 {
  /// <summary>
  /// Cipher helpers of this layer, written from their caller AesCtrCipher: a cipher by its name,
  /// and setting its chaining mode.
  /// </summary>
  internal static class Bj {
    public static SymmetricAlgorithm h(string name) {
      SymmetricAlgorithm cipher = SymmetricAlgorithm.Create(name);
      if (cipher == null) throw new CryptographicException("Unknown cipher " + name);
      return cipher;
    }

    public static void U(SymmetricAlgorithm cipher, CipherMode mode) { cipher.Mode = mode; }
  }
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
  /// <summary>
  /// The PKCS#12 password-based key derivation (RFC 7292, appendix B.2) the PBE-SHA1 ciphers and
  /// the PFX MAC use: ID 1 gives key material, 2 the IV, 3 the MAC key.
  /// </summary>
  public class Pbkdf1Derivation {
    private byte[] salt = new byte[0];
    private byte[] password = new byte[0];
    private int iterations = 1;
    private string hashAlgorithm = "SHA1";

    public void SetSalt(byte[] value) { salt = value ?? new byte[0]; }
    public void SetIterations(int value) { iterations = value; }
    public void SetHashAlgorithm(string value) { hashAlgorithm = value; }
    /// <summary>The password as a BMPString (big-endian UTF-16) with its two-byte zero terminator.</summary>
    public void SetPassword(string value) {
      password = value == null ? new byte[0] : Encoding.BigEndianUnicode.GetBytes(value + "\0");
    }

    public byte[] DeriveKey(int iterationCount, int length) { return Derive(1, salt, iterationCount, length); }
    public byte[] DeriveIv(int iterationCount, int length) { return Derive(2, salt, iterationCount, length); }
    public byte[] DeriveMacKey(int iterationCount, int length) { return Derive(3, salt, iterationCount, length); }
    public byte[] DeriveKey(byte[] saltValue, int length) { return Derive(1, saltValue, iterations, length); }
    public byte[] DeriveIV(byte[] saltValue, int length) { return Derive(2, saltValue, iterations, length); }

    private byte[] Derive(byte id, byte[] saltValue, int iterationCount, int length) {
      using (HashAlgorithm hash = HashAlgorithm.Create(hashAlgorithm)) {
        int u = hash.HashSize / 8;
        int v = u > 32 ? 128 : 64;
        byte[] d = new byte[v];
        for (int i = 0; i < v; i++) d[i] = id;
        byte[] s = Repeat(saltValue, v), p = Repeat(password, v);
        byte[] block = new byte[s.Length + p.Length];
        Buffer.BlockCopy(s, 0, block, 0, s.Length);
        Buffer.BlockCopy(p, 0, block, s.Length, p.Length);
        byte[] result = new byte[length];
        byte[] b = new byte[v];
        for (int offset = 0; offset < length; offset += u) {
          hash.Initialize();
          hash.TransformBlock(d, 0, v, null, 0);
          hash.TransformFinalBlock(block, 0, block.Length);
          byte[] a = hash.Hash;
          for (int j = 1; j < iterationCount; j++) a = hash.ComputeHash(a);
          Buffer.BlockCopy(a, 0, result, offset, Math.Min(u, length - offset));
          if (offset + u >= length) break;
          for (int j = 0; j < v; j++) b[j] = a[j % u];
          // I_j = (I_j + B + 1) mod 2^(v*8) for each v-byte block of I
          for (int j = 0; j < block.Length; j += v) {
            int carry = 1;
            for (int k = v - 1; k >= 0; k--) {
              carry += block[j + k] + b[k];
              block[j + k] = (byte)carry;
              carry >>= 8;
            }
          }
        }
        return result;
      }
    }

    private static byte[] Repeat(byte[] value, int v) {
      if (value.Length == 0) return value;
      byte[] r = new byte[v * ((value.Length + v - 1) / v)];
      for (int i = 0; i < r.Length; i++) r[i] = value[i % value.Length];
      return r;
    }
  }
}

using System;
using System.Security.Cryptography;

namespace CertificateTools {
  // Absent TLS 1.0/1.1 PRF (RFC 2246 5) that EccAlgorithm's TLS_PRF key derivation calls, as the
  // platform's TLS_PRF derivation gives it without a protocol version: P_MD5 over the first half of
  // the secret XOR P_SHA1 over the second half (the halves share the middle byte of an odd secret).
  internal static class _jcj {
    public static byte[] _kAj(byte[] secret, byte[] labelAndSeed, int length) {
      int half = (secret.Length + 1) / 2;
      byte[] first = new byte[half];
      byte[] second = new byte[half];
      Buffer.BlockCopy(secret, 0, first, 0, half);
      Buffer.BlockCopy(secret, secret.Length - half, second, 0, half);
      byte[] result;
      using (HMAC md5 = new HMACMD5(first)) result = PHash(md5, labelAndSeed, length);
      byte[] sha;
      using (HMAC sha1 = new HMACSHA1(second)) sha = PHash(sha1, labelAndSeed, length);
      for (int i = 0; i < length; i++) result[i] ^= sha[i];
      return result;
    }

    // P_hash(secret, seed) = HMAC(A(1) + seed) + HMAC(A(2) + seed) + …, A(i) = HMAC(A(i-1)).
    private static byte[] PHash(HMAC hmac, byte[] seed, int length) {
      byte[] output = new byte[length];
      byte[] a = seed;
      for (int offset = 0; offset < length; ) {
        a = hmac.ComputeHash(a);
        byte[] input = new byte[a.Length + seed.Length];
        Buffer.BlockCopy(a, 0, input, 0, a.Length);
        Buffer.BlockCopy(seed, 0, input, a.Length, seed.Length);
        byte[] block = hmac.ComputeHash(input);
        int n = Math.Min(block.Length, length - offset);
        Buffer.BlockCopy(block, 0, output, offset, n);
        offset += n;
      }
      return output;
    }
  }
}

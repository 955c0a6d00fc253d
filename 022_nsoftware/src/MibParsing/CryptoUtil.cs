using System;
using System.IO;
using System.Security.Cryptography;

namespace MibParsing
{
    /// <summary>Keyed digests and key copies for the USM.</summary>
    internal static class CryptoUtil
    {
        /// <summary>A localized key as the digest gives it (a copy, so caches do not share it).</summary>
        internal static byte[] O(HashAlgorithm ha, byte[] key)
        {
            return key == null ? null : (byte[])key.Clone();
        }

        /// <summary>HMAC of data with key, over the hash ha stands for (MD5, SHA1 or SHA-256).</summary>
        internal static byte[] H(HashAlgorithm ha, byte[] key, byte[] data)
        {
            if (ha == null) throw new SnmpException(202, "Could not find the hash algorithm.");
            HMAC mac;
            if (ha is MD5) mac = new HMACMD5(key);
            else if (ha is SHA1) mac = new HMACSHA1(key);
            else mac = new HMACSHA256(key);
            using (mac) return mac.ComputeHash(data);
        }
    }

    /// <summary>Symmetric ciphers by name.</summary>
    internal static class AlgorithmFactory
    {
        internal static SymmetricAlgorithm U(string name)
        {
            switch (name)
            {
                case "des": return DES.Create();
                case "3des": return TripleDES.Create();
                case "aes": RijndaelManaged r = new RijndaelManaged(); r.BlockSize = 128; return r;
            }
            throw new SnmpException(202, "Unsupported cipher: " + name + ".");
        }
    }

    /// <summary>Zeroed digest fields: the digest is computed over the packet with these in place.</summary>
    internal static class AuthDigestPrefixes
    {
        internal static byte[] V { get { return new byte[12]; } }
        internal static byte[] s { get { return new byte[24]; } }
    }

    /// <summary>Array copy.</summary>
    internal static class MemoryUtil
    {
        internal static void p(byte[] src, int srcOffset, byte[] dst, int dstOffset, int count)
        {
            Array.Copy(src, srcOffset, dst, dstOffset, count);
        }
    }

    /// <summary>A growing byte array.</summary>
    internal sealed class ByteBuffer
    {
        private MemoryStream ms = new MemoryStream();

        /// <summary>Replaces the contents.</summary>
        internal ByteBuffer X(byte[] b) { ms = new MemoryStream(); ms.Write(b, 0, b.Length); return this; }
        internal ByteBuffer M(byte[] b) { return X(b); }
        internal ByteBuffer i(byte[] b) { ms.Write(b, 0, b.Length); return this; }
        internal void P(byte[] b, int offset, int count) { ms.Write(b, offset, count); }
        internal int Q() { return (int)ms.Length; }
        internal byte[] f() { return ms.ToArray(); }
        internal byte[] a() { return ms.ToArray(); }

        /// <summary>Index of the first occurrence of pattern, or -1.</summary>
        internal int h(byte[] pattern)
        {
            byte[] d = ms.ToArray();
            for (int k = 0; k + pattern.Length <= d.Length; k++)
            {
                int j = 0;
                while (j < pattern.Length && d[k + j] == pattern[j]) j++;
                if (j == pattern.Length) return k;
            }
            return -1;
        }

        internal static bool A(byte[] x, byte[] y) { return EngineIdBuilder.b(x, y); }
    }
}

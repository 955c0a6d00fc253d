using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using SBCryptoProvBuiltInHash;
using Xunit;

namespace Tests003
{
    /// <summary>The built-in hash function on the hash units written for it, against BouncyCastle, including a clone taken mid-way.</summary>
    public class BuiltInHashTests
    {
        static byte[] Bc(IDigest d, byte[] data)
        {
            d.BlockUpdate(data, 0, data.Length);
            byte[] r = new byte[d.GetDigestSize()];
            d.DoFinal(r, 0);
            return r;
        }

        [Theory]
        [InlineData(28946)] // SHA3-256
        [InlineData(28945)] // SHA3-512
        [InlineData(28937)] // RIPEMD-160
        [InlineData(28950)] // BLAKE2s-256
        [InlineData(28954)] // BLAKE2b-512
        [InlineData(28941)] // Whirlpool
        [InlineData(28940)] // GOST R 34.11-94
        public void DigestMatchesReference(int alg)
        {
            IDigest d = alg == 28946 ? new Sha3Digest(256) : alg == 28945 ? new Sha3Digest(512) : alg == 28937 ? new RipeMD160Digest()
                : alg == 28950 ? new Blake2sDigest(256) : alg == 28954 ? new Blake2bDigest(512) : alg == 28941 ? (IDigest)new WhirlpoolDigest()
                : new Gost3411Digest();
            byte[] data = new byte[300];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7);
            var h = new TElBuiltInHashFunction(alg, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
            h.Update(data, 0, 130);
            var copy = h.Clone();
            h.Update(data, 130, 170);
            Assert.Equal(Bc(d, data), h.Finish());
            copy.Update(data, 130, 170);
            Assert.Equal(Bc(d, data), copy.Finish());
        }

        [Fact]
        public void Poly1305TagCoversAllUpdates()
        {
            byte[] key = new byte[32];
            for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 11 + 3);
            byte[] data = new byte[100];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 5);
            var mac = new Org.BouncyCastle.Crypto.Macs.Poly1305();
            mac.Init(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
            mac.BlockUpdate(data, 0, data.Length);
            byte[] expected = new byte[16];
            mac.DoFinal(expected, 0);

            var k = new TElBuiltInMACKey(null) { Value = key };
            var h = new TElBuiltInHashFunction(29462, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto, null, k);
            h.Update(data, 0, 40);
            h.Update(data, 40, 60);
            Assert.Equal(expected, h.Finish());
        }
    }
}

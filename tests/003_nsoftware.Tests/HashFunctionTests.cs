using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The HashFunction component's engine (Core.JwsHashFunction, the object HashFunction creates in its constructor).</summary>
    public class HashFunctionTests
    {
        [Fact]
        public void EngineSha256MatchesSystemDigestInRawAndBase64()
        {
            byte[] data = Encoding.UTF8.GetBytes("The quick brown fox jumps over the lazy dog, " + Guid.NewGuid());
            byte[] expected;
            using (var sha = SHA256.Create()) expected = sha.ComputeHash(data);

            var core = new Core.JwsHashFunction(null, new object());
            core.SetHashAlgorithm("SHA256");
            Assert.Equal(expected, core.ComputeHash(data));

            core.SetEncodingType(2);
            Assert.Equal(Convert.ToBase64String(expected), Encoding.ASCII.GetString(core.ComputeHash(data)));
        }

        [Fact]
        public void EngineRefusesUnknownAlgorithmAndComponentRefusesWithoutKey()
        {
            var core = new Core.JwsHashFunction(null, new object());
            core.SetHashAlgorithm("NOHASH");
            Assert.Equal(1048578, Assert.Throws<Core.SecureBlackboxErrorBase>(() => core.ComputeHash(new byte[] { 1 })).GetErrorCode());

            using (var h = new nsoftware.SecureBlackbox.HashFunction())
                Assert.Throws<LicenseException>(() => h.Hash(new byte[] { 1 }));
        }
    }
}

using System;
using System.ComponentModel;
using Xunit;

namespace Tests003
{
    /// <summary>The Rnd component's engine (Core.RandomCore, the object Rnd creates in its constructor) and its licence check.</summary>
    public class RndTests
    {
        [Fact]
        public void EngineDrawsBytesStringsAndPasswords()
        {
            var core = new Core.RandomCore(null, new object());
            byte[] a = core.NextBytes(32), b = core.NextBytes(32);
            Assert.Equal(32, a.Length);
            Assert.NotEqual(a, b);

            core.SetAlphabet("xyz");
            string s = core.NextString(200);
            Assert.Equal(200, s.Length);
            Assert.Matches("^[xyz]+$", s);
            Assert.Contains('x', s); Assert.Contains('y', s); Assert.Contains('z', s);

            Assert.Matches("^[0-9]{16}$", core.NextPass(false, false, true, false, 16));
            Assert.Equal(2, core.GetSource());
        }

        [Fact]
        public void EngineRefusesEmptyMaskAndBadSourceAndComponentRefusesWithoutKey()
        {
            var core = new Core.RandomCore(null, new object());
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => core.NextPass(false, false, false, false, 8));
            Assert.Equal(0x100001, e.GetErrorCode());
            Assert.Equal(0x100004, Assert.Throws<Core.SecureBlackboxErrorBase>(() => core.SetSource(0)).GetErrorCode());

            using (var rnd = new nsoftware.SecureBlackbox.Rnd())
                Assert.Throws<LicenseException>(() => rnd.NextBytes(16));
        }
    }
}

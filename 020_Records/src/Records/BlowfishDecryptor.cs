/*
 * Decrypts with a key schedule of eighteen subkeys and four 256-entry S-boxes, which are built
 * from the key once in the constructor and read by each ProcessBlock call.
 */
using System.Security.Cryptography;

namespace Records
{
    internal sealed class BlowfishDecryptor : BlowfishDecryptorBase
    {
        private uint[] subkeys = new uint[18];

        private uint[] sBox0 = new uint[256];

        private uint[] sBox1 = new uint[256];

        private uint[] sBox2 = new uint[256];

        private uint[] sBox3 = new uint[256];

        internal BlowfishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
            : base(iv, 8, 8, mode, padding, feedbackSize)
        {
            FT.u(key, subkeys, sBox0, sBox1, sBox2, sBox3);
            age = true;
            i = true;
        }

        protected override void ProcessBlock()
        {
            // CFB and OFB decrypt by running the cipher forward, so they call the same routine the
            // encryptor uses.
            if (agj == CipherMode.CFB || agj == CipherMode.OFB)
            {
                FT.C(agh, subkeys, sBox0, sBox1, sBox2, sBox3);
            }
            else
            {
                FT.l(agh, subkeys, sBox0, sBox1, sBox2, sBox3);
            }
        }
    }
}

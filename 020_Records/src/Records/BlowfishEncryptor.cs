/*
 * Encrypts with eighteen subkeys and four 256-entry S-boxes, filled from the key once in the
 * constructor; EncryptBlock then applies the forward routine to agh in every mode.
 */
using System.Security.Cryptography;

namespace Records
{
    internal sealed class BlowfishEncryptor : BlowfishEncryptorBase
    {
        private uint[] subkeys = new uint[18];

        private uint[] sBox0 = new uint[256];

        private uint[] sBox1 = new uint[256];

        private uint[] sBox2 = new uint[256];

        private uint[] sBox3 = new uint[256];

        internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
            : base(iv, 8, 8, mode, padding, feedbackSize)
        {
            FT.u(key, subkeys, sBox0, sBox1, sBox2, sBox3);
            age = true;
            i = true;
        }

        protected override void EncryptBlock()
        {
            // The decryptor calls this same routine for CFB and OFB.
            FT.C(agh, subkeys, sBox0, sBox1, sBox2, sBox3);
        }
    }
}

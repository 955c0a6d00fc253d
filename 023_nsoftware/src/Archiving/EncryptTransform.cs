/*
 * Encrypts data in 8-byte blocks: the constructor expands the key once into per-instance subkey
 * and S-box tables, and TransformBlock runs the forward cipher over the base's workBlock.
 */
namespace Archiving {
    using System.Security.Cryptography;
    internal sealed class EncryptTransform : SymmetricTransformBase {
        private uint[] subkeys = new uint[18];
        private uint[] sbox0 = new uint[256];
        private uint[] sbox1 = new uint[256];
        private uint[] sbox2 = new uint[256];
        private uint[] sbox3 = new uint[256];

        internal EncryptTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
            CipherCore.InitializeKey(key, subkeys, sbox0, sbox1, sbox2, sbox3);
            canTransformMultipleBlocks = true;
            canReuseTransform = true;
        }

        protected override void TransformBlock() {
            // The forward cipher serves every mode here, since CFB and OFB also encrypt the
            // feedback register.
            CipherCore.EncryptBlock(this.workBlock, subkeys, sbox0, sbox1, sbox2, sbox3);
        }
    }
}

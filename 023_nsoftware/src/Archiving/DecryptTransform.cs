/*
 * Decrypts data in 8-byte blocks: the constructor fills per-instance subkey and S-box tables from
 * the key, and TransformFeedbackBlock runs the cipher over the base's workBlock using those
 * tables.
 */
namespace Archiving {
    using System.Security.Cryptography;
    internal sealed class DecryptTransform : ModeAwareTransformBase {
        private uint[] subkeys = new uint[18];
        private uint[] sbox0 = new uint[256];
        private uint[] sbox1 = new uint[256];
        private uint[] sbox2 = new uint[256];
        private uint[] sbox3 = new uint[256];
        internal DecryptTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize) {
            CipherCore.InitializeKey(key, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
            canTransformMultipleBlocks = true;
            canReuseTransform = true;
        }

        protected override void TransformFeedbackBlock() {
            // CFB and OFB make keystream by running the forward cipher on the feedback register,
            // so decrypting in these modes must encrypt, not decrypt.
            if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB) {
                CipherCore.EncryptBlock(this.workBlock, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
            } else {
                CipherCore.DecryptBlock(this.workBlock, this.subkeys, this.sbox0, this.sbox1, this.sbox2, this.sbox3);
            }
        }
    }
}

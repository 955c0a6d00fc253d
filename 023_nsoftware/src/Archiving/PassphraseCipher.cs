/*
 * Fills KeyMaterial from a fixed passphrase and salt when the object is built, and makes random
 * 12-byte IVs.
 */
using System.Security.Cryptography;

namespace Archiving {
    internal sealed class PassphraseCipher : KeyedSymmetricAlgorithm {

        public PassphraseCipher() {
            // Unicode here is UTF-16, so each character gives two bytes.
            byte[] passBytes = System.Text.Encoding.Unicode.GetBytes(CipherHelper.Passphrase);
            CipherHelper.DeriveKey(KeyMaterial, CipherHelper.KeySalt, passBytes);
        }

        public override void GenerateIV() {
            SetIV(RandomSource.GetBytes(12));
        }

    }
}

/*
 * Supplies the digest and the three cipher pairs for ipn80a7. Each cipher method sets up an
 * algorithm object and hands it to one of two helpers. The helpers cut the key and IV out of the
 * given key and salt, zero-pad data to a whole block, and run a single final transform.
 */
using System;
using System.Security.Cryptography;
namespace nsoftware.core
{
    internal class ipn80br : ipn80a7
    {

        internal ipn80br()
        {
        }

        internal override byte[] a5(byte[] message)
        {
            // Passes the hash for kv and the authentication key from a() to ipn80i.a.
            return ipn80i.a(q[kv], a(), message);
        }

        internal override byte[] a6(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80bt();
            algorithm.Mode = CipherMode.CBC;
            // Uses an 8-byte key and an 8-byte IV, so the key must hold at least 16 bytes.
            return TransformCbc(algorithm, data, salt, key, true, 8, 8);
        }

        internal override byte[] a7(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80bt();
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.None;
            return TransformCbc(algorithm, data, salt, key, false, 8, 8);
        }

        internal override byte[] a8(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80a1();
            algorithm.Mode = CipherMode.CFB;
            algorithm.Padding = PaddingMode.None;
            // Only blockLength is used for sizing, so the key is cut to 16 bytes and the salt
            // fills a 16-byte IV.
            return TransformCfb(algorithm, data, salt, key, true, 32, 16);
        }

        internal override byte[] a9(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80a1();
            algorithm.Mode = CipherMode.CFB;
            algorithm.Padding = PaddingMode.None;
            return TransformCfb(algorithm, data, salt, key, false, 32, 16);
        }

        internal override byte[] ba(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80bl();
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.None;
            // Uses a 24-byte key and an 8-byte IV, which is why d() extends o and p to at least 32
            // bytes.
            return TransformCbc(algorithm, data, salt, key, true, 24, 8);
        }

        internal override byte[] bb(byte[] data, byte[] salt,
                byte[] key)
        {
            SymmetricAlgorithm algorithm = new ipn80bl();
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.None;
            return TransformCbc(algorithm, data, salt, key, false, 24, 8);
        }

        /// <summary>
        /// Any failure, including a key shorter than keyLength + ivLength or a salt shorter than
        /// ivLength, is rethrown as ipn80f.
        /// </summary>
        private byte[] TransformCbc(SymmetricAlgorithm algorithm, byte[] data,
                byte[] salt, byte[] key, bool encrypt, int keyLength, int ivLength)
        {
            try
            {
                algorithm.Padding = PaddingMode.None;
                byte[] cipherKey = new byte[keyLength];
                Array.Copy(key, 0, cipherKey, 0, cipherKey.Length);
                byte[] iv = new byte[ivLength];
                for (int index = 0; index < iv.Length; index++)
                {
                    // IV byte i is key[keyLength + i] XOR salt[i], so key bytes that follow the
                    // cipher key are mixed with the salt.
                    iv[index] = (byte) (key[keyLength + index]
                            ^ salt[index]);
                } 

                ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(cipherKey,
                        iv) : algorithm.CreateDecryptor(cipherKey, iv);
                // Data is zero-padded up to a block multiple; for example, 20 bytes with 8-byte
                // blocks become 24.
                int rest = data.Length % transform.InputBlockSize;
                if (rest > 0)
                {
                    byte[] original = ipn80m.d(data);
                    data = new byte[data.Length
                            + transform.InputBlockSize - rest];
                    Array.Copy(original, 0, data, 0, original.Length);
                }

                // Padding is None, so the output is as long as the padded input.
                byte[] result = transform.TransformFinalBlock(data, 0,
                        data.Length);
                return result;
            }
            catch (Exception error)
            {
                throw new ipn80f(error);
            }

        }

        private byte[] TransformCfb(SymmetricAlgorithm algorithm,
                byte[] data, byte[] salt, byte[] key, bool encrypt, int keyLength, int blockLength)
        {
            try
            {
                algorithm.Padding = PaddingMode.None;
                byte[] cipherKey = new byte[blockLength];
                Array.Copy(key, 0, cipherKey, 0, cipherKey.Length);
                byte[] iv = new byte[blockLength];
                // The IV is zero-filled past the salt's length; a salt longer than 16 bytes makes
                // the copy throw, which is then wrapped in ipn80f.
                Array.Copy(salt, 0, iv, 0, salt.Length);
                ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(cipherKey,
                        iv) : algorithm.CreateDecryptor(cipherKey, iv);
                int rest = data.Length % transform.InputBlockSize;
                if (rest > 0)
                {
                    byte[] original = ipn80m.d(data);
                    data = new byte[data.Length
                            + transform.InputBlockSize - rest];
                    Array.Copy(original, 0, data, 0, original.Length);
                }

                byte[] result = transform.TransformFinalBlock(data, 0,
                        data.Length);
                return result;
            }
            catch (Exception error)
            {
                throw new ipn80f(error);
            }

        }

    }

}

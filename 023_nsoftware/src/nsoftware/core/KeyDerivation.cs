/*
 * Derives a key of any requested length from a password, salt and iteration count, using HMAC-SHA1
 * in the PBKDF2 block style. DeriveBlock computes each 20-byte block, and a(length) joins the
 * blocks and cuts the last one short.
 */
using nsoftware.core.j2cs;
using System.Security.Cryptography;

namespace nsoftware.core {
internal class KeyDerivation {
    internal byte[] ny = null;
    internal byte[] b = null;
    internal int c = 0;

    public KeyDerivation(byte[] password, byte[] salt, int iterations) {
        ny = password;
        b = salt;
        c = iterations;
    }

    private byte[] Hmac(byte[] key, byte[] data) {
        return new HMACSHA1(key).ComputeHash(data);
    }

    /// <summary>
    /// The first input is the salt followed by four bytes, the last of which holds blockIndex. Each
    /// iteration hashes the previous output with the password as key, and every output is XORed
    /// into result, so zero iterations give 20 zero bytes.
    /// </summary>
    private byte[] DeriveBlock(byte[] password, byte[] salt, int blockIndex) {
        byte[] block = new byte[salt.Length + 4];
            nsoftware.core.j2cs.ipz60g.a(salt, 0, block, 0, salt.Length);
            block[salt.Length + 3] = (byte) blockIndex;
        byte[] round = block;
        byte[] result = new byte[20];
        
        for(int iteration = 1; iteration <= c; ++iteration) {
            round = Hmac(password, round);
            for(int i = 0; i < round.Length; ++i) {
                result[i] = (byte)(result[i] ^ round[i]);
            }
        }
        return result;
    }
    public byte[] a(int length) {
        int hashLength = 20;
        // For example, length 32 gives blockCount 2, padding 8 and lastBlockLength 12, so 20 bytes
        // go to offset 0 and 12 bytes to offset 20.
        int blockCount = 1 + (length - 1) / hashLength;
        int padding = hashLength * blockCount - length;
        int lastBlockLength = hashLength - padding;
        byte[] key = new byte[length];
        
        for(int i = 0; i < blockCount; ++i) {
            byte[] block = DeriveBlock(ny, b, i + 1);
            int count = hashLength;
            if (i + 1 == blockCount) count = lastBlockLength;
            nsoftware.core.j2cs.ipz60g.a(block, 0, key, 20 * i, count);
        }
        return key;
    }
}
}

/*
 * Runs CCM over one message held in memory and rewrites the caller's buffer in place. ProcessCcm
 * checks the nonce and tag, builds the first counter block from the flags and nonce, and drives an
 * AesEngine set to CounterMode with that block as IV, alongside a CbcMacHash under the same key.
 * When encrypting, it computes the MAC over the plaintext through ComputeCbcMac, encrypts that MAC
 * with the first keystream block to form the tag, and then encrypts the data with the keystream
 * that follows. Decrypting uses the same keystream in the same order: it recovers the tag first,
 * then the data, and finally recomputes the MAC over the plaintext and compares the two.
 */
using System;
using System.Security.Cryptography;
namespace KerberosClient {
internal class CcmHelper : CcmAlgorithm
{
    private const CipherMode CounterMode = (CipherMode)6;

    public CcmHelper()
        : base()
    {

    }

    /// <summary>
    /// Encrypt/Decrypt a block of data.
    /// </summary>
    /// <param name="outBuf">The output buffer to fill with encrypted/decrypted data.</param>
    /// <param name="outOff">The offset into the buffer at which to start writing.</param>
    /// <param name="len">The length of the data to decrypt, starting at <paramref name="outOff" />.</param>
    /// <param name="isEncrypt">Flag indicating whether to encrypt (true) or decrypt (false)</param>
    internal static void ProcessCcm(CcmAlgorithm.CcmParameters parameters,
    byte[] outBuf, int outOff, int len, bool isEncrypt)
    {
        // First check that the initial value we've been given is okay.
        if (parameters.Nonce == null || parameters.Nonce.Length < 7 || parameters.Nonce.Length > 13)
        {
            // The nonce must be 7 to 13 bytes, which keeps q, computed below, between 2 and 8.
            throw new CryptographicException("Invalid nonce.");
        }

        // The tag must already be exactly TagSize bytes: the encryptor supplies an empty array of
        // that size to be filled, and the decryptor supplies the received tag.
        if (parameters.Tag == null || parameters.Tag.Length != parameters.TagSize)
        {
            throw new CryptographicException("Invalid parameter: tag.");
        }

        // Define the parameter lengths.
        int q = 15 - parameters.Nonce.Length;   // This is known as 'q' and is the number of octets in the Message Length field.

        // The length must fit in q bytes. A 13-byte nonce gives q = 2 and a limit of 1 << 16 =
        // 65536 bytes. For q of 4 or more, no int length can exceed the field, and the shift is
        // never evaluated.
        if (q < 4 && len >= (1 << (8 * q)))
        {
            throw new CryptographicException("The data is too large.");
        }

        // Next define the flags.
        byte[] ctrBlock = new byte[16];
        // Counter block layout: the flags byte holds q - 1, the nonce starts at byte 1, and the
        // counter bytes after it stay zero. With an 11-byte nonce, byte 0 is 3, bytes 1 to 11 hold
        // the nonce and bytes 12 to 15 start at zero.
        ctrBlock[0] = (byte)((q - 1) & 0x07);

        // Copy 'nonce' into 'ctrBlock'.
        System.Array.Copy(parameters.Nonce, 0, ctrBlock, 1, parameters.Nonce.Length);

        // Set up the initial working parameters.
        AesEngine cipher = new AesEngine();
        cipher.SetKey(parameters.Key);
        cipher.SetIV(ctrBlock);

        cipher.Mode = CounterMode;
        cipher.Padding = System.Security.Cryptography.PaddingMode.None;

        // The MAC runs on a separate AesEngine instance keyed with the same key as the
        // counter-mode cipher.
        CbcMacHash mac = new CbcMacHash(new AesEngine(), parameters.Key);
        mac.Initialize();

        int position = outOff;
        // Converted from bits to bytes: 16 for a 128-bit block.
        int blockSize = cipher.GetBlockSize() / 8;

        // Now encrypt/decrypt the 'data'.
        if (isEncrypt) // Encrypting...
        {
            // One encryptor handles the tag and then the data, so the keystream continues across
            // the calls: the tag takes the first block and the data takes the blocks after it.
            ICryptoTransform encryptor = cipher.CreateEncryptor();
            // Calculate the MAC...
            byte[] macBlock = ComputeCbcMac(parameters, mac, outBuf, outOff, len);

            try
            {
                // Encrypting the 16-byte MAC block uses the counter block with a zero counter; the
                // first TagSize bytes of the result become the tag that the caller reads back.
                encryptor.TransformBlock(macBlock, 0, macBlock.Length, macBlock, 0);
            }
            catch (Exception ex)
            {
                throw new CryptographicException(ex.ToString());
            }

            // Store the 'auth tag'.
            System.Array.Copy(macBlock, 0, parameters.Tag, 0, parameters.TagSize);
            // Encrypt the data.
            for (; position < outOff + len - blockSize; position += blockSize)
            {
                // The loop stops while 1 to 16 bytes still remain, so the last piece goes through
                // TransformFinalBlock. For len 40 it processes offsets 0 and 16 and leaves 8 bytes
                // at 32; for len 32 it processes only offset 0.
                try
                {
                    encryptor.TransformBlock(outBuf, position, macBlock.Length, outBuf, position);
                }
                catch (Exception ex)
                {
                    throw new CryptographicException(ex.ToString());
                }

            }

            byte[] lastBlock;

            // The tail is copied into a zero-padded 16-byte block; when len is 0 nothing remains
            // and an empty block is sent instead.
            if (len + outOff - position > 0)
            {
                lastBlock = new byte[blockSize];
                System.Array.Copy(outBuf, position, lastBlock, 0, len + outOff - position);
            }
            else
            {
                lastBlock = new byte[0];
            }

            try
            {
                lastBlock = encryptor.TransformFinalBlock(lastBlock, 0, lastBlock.Length);
            }
            catch (Exception ex)
            {
                throw new CryptographicException(ex.ToString());
            }

            // Only the real tail length is copied back, which drops the keystream bytes that fell
            // on the padding.
            System.Array.Copy(lastBlock, 0, outBuf, position, len + outOff - position);
        }
        else // Decrypting...
        {
            ICryptoTransform decryptor = cipher.CreateDecryptor();
            // Decrypt 'data' into 'outBuf'.
            byte[] tagBlock = new byte[blockSize];
            byte[] computedMac;
            bool valid;

            try
            {
                // Strip the tag.
                System.Array.Copy(parameters.Tag, 0, tagBlock, 0, parameters.TagSize);
                // The received tag is zero-padded to a full block and decrypted first. This
                // consumes the zero-counter keystream block just as the encryptor did and yields
                // the plaintext MAC in its leading TagSize bytes.
                decryptor.TransformBlock(tagBlock, 0, tagBlock.Length, tagBlock, 0);

                // Decrypt...
                position += decryptor.TransformBlock(outBuf, outOff, len, outBuf, outOff);

                // position has advanced by the count the block transform reported. Whatever it
                // left, counted here from the start of the data, is finished by
                // TransformFinalBlock on a zero-padded 16-byte block, and only those bytes are
                // copied back.
                int remaining = len - position + outOff;

                byte[] lastBlock = new byte[blockSize];
                System.Array.Copy(outBuf, position, lastBlock, 0, remaining);

                System.Array.Copy(decryptor.TransformFinalBlock(lastBlock, 0, blockSize), 0, outBuf, position, remaining);
            }
            catch (Exception ex)
            {
                throw new CryptographicException(ex.ToString());
            }

            // Calculate the MAC for the decrypted data...
            computedMac = ComputeCbcMac(parameters, mac, outBuf, outOff, len);
            // Verify the 'auth tag'.
            valid = true;

            // The MAC is recomputed over the decrypted plaintext with the same associated data,
            // and each of the first TagSize bytes is compared without stopping early.
            for (int i = 0; i < parameters.TagSize; i++)
            {
                if (computedMac[i] != tagBlock[i])
                {
                    valid = false;
                }
            }

            if (!valid)
            {
                // By this point outBuf already holds the decrypted bytes; the exception is the
                // only signal that they failed the check.
                throw new CryptographicException("Failed to decrypt. Invalid Mac.");
            }
        }
    }

    /// <summary>
    /// Generates a Message Authentication Code for the message.
    /// </summary>
    /// <returns>The MAC.</returns>
    internal static byte[] ComputeCbcMac(CcmAlgorithm.CcmParameters parameters, CbcMacHash mac, byte[] data, int offset, int length)
    {
        // block0 is the first MAC block: flags in byte 0, the nonce from byte 1, and the message
        // length in the bytes after it.
        byte[] block0 = new byte[16];

        bool hasAad = (parameters.AssociatedData != null) && (parameters.AssociatedData.Length != 0);

        if (hasAad)
        {
            // Bit 6 of the flags marks that associated data follows.
            block0[0] |= (byte)(0x01 << 6);
        }

        // The tag length is encoded as (TagSize - 2) / 2 in bits 3 to 5, and q - 1 goes in bits 0
        // to 2. For a 16-byte tag, an 11-byte nonce and some associated data, byte 0 is 0x40 |
        // 0x38 | 0x03 = 0x7B.
        block0[0] |= (byte)((((parameters.TagSize - 2) / 2) & 0x07) << 3);
        block0[0] |= (byte)(((15 - parameters.Nonce.Length) - 1) & 0x07);

        System.Array.Copy(parameters.Nonce, 0, block0, 1, parameters.Nonce.Length);

        int value = length;
        int index = 1;

        // The length is written big-endian from the last byte backwards. A length of 300 (0x012C)
        // puts 0x2C in byte 15 and 0x01 in byte 14, and a length of 0 leaves the field zero. The
        // size check in ProcessCcm keeps the length within q bytes.
        while (value > 0)
        {
            block0[block0.Length - index] = (byte)(value & 0xFF);
            value >>= 8;
            index += 1;
        }

        // block0 goes into the MAC first, before any associated data or message bytes.
        mac.TransformBlock(block0, 0, block0.Length, null, 0);

        if (hasAad)
        {
            int written;

            // Associated data gets a length prefix: two big-endian bytes when it is shorter than
            // 0xFF00, otherwise 0xFF 0xFE followed by four big-endian bytes. For example, 20 bytes
            // of associated data are prefixed with 0x00 0x14.
            if (parameters.AssociatedData.Length < 0xFF00)
            {
                written = 2;
                mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 8));
                mac.UpdateByte((byte)parameters.AssociatedData.Length);
            }
            else
            {
                written = 6;
                mac.UpdateByte(0xFF);
                mac.UpdateByte(0xFE);
                mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 24));
                mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 16));
                mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 8));
                mac.UpdateByte((byte)parameters.AssociatedData.Length);
            }

            mac.TransformBlock(parameters.AssociatedData, 0, parameters.AssociatedData.Length, null, 0);

            // The prefix and associated data together are zero-padded to a 16-byte boundary. For
            // example, 20 bytes plus a 2-byte prefix makes 22, 22 % 16 = 6, so 10 zero bytes
            // follow.
            written = (written + parameters.AssociatedData.Length) % 16;

            if (written != 0)
            {
                for (int i = written; i != 16; i++)
                {
                    mac.UpdateByte(0);
                }
            }
        }

        // The message goes in last; the MAC is read from Hash, and callers use only its first
        // TagSize bytes.
        mac.TransformFinalBlock(data, offset, length);

        return mac.Hash;
    }
}
}

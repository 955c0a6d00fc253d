/*
 * Implements the CCM mode itself, combining AES in counter mode for secrecy with a CBC-MAC for
 * integrity. ApplyCcm validates the nonce and tag and builds the counter block. On encryption it
 * computes the MAC over the plaintext, encrypts that MAC with counter block 0 to form the tag,
 * then encrypts the data from counter 1 onward. On decryption it first decrypts the tag and data,
 * then recomputes the MAC over the recovered plaintext and compares the two. ComputeCbcMac formats
 * the B0 block, the length-prefixed and zero-padded associated data, and the message for the MAC.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class CcmProcessor : AesCcm
    {
        private const CipherMode CounterMode = (CipherMode)6;

        public CcmProcessor()
            : base()
        {
        }
        internal static void ApplyCcm(CcmParameters parameters, byte[] buffer, int offset, int length, bool encrypting)
        {
            // Nonces must be 7 to 13 bytes, which gives Q, the width of the length field, a range
            // of 8 down to 2.
            if (parameters.Nonce == null || parameters.Nonce.Length < 7 || parameters.Nonce.Length > 13)
                throw new CryptographicException("Invalid nonce.");
            if (parameters.Tag == null || parameters.Tag.Length != parameters.TagSize)
                throw new CryptographicException("Invalid parameter: tag.");

            int Q = 15 - parameters.Nonce.Length;
            // Example: a 13-byte nonce gives Q = 2, so length must be below 1 << 16, i.e. at most
            // 65535 bytes. For Q >= 4 an int length always fits, so no check is made.
            if (Q < 4 && length >= (1 << (8 * Q)))
                throw new CryptographicException("The data is too large.");

            byte[] ctrIV = new byte[16];
            // The counter block is flags (Q - 1), then the nonce, then counter bytes left at zero.
            // The first keystream block (counter 0) therefore encrypts the MAC, and the data
            // starts at counter 1.
            ctrIV[0] = (byte)((Q - 1) & 0x7);
            Array.Copy(parameters.Nonce, 0, ctrIV, 1, parameters.Nonce.Length);

            AesCipher ctr = new AesCipher();
            ctr.SetKey(parameters.Key);
            ctr.SetIv(ctrIV);
            ctr.Mode = CounterMode;
            ctr.Padding = PaddingMode.None;
            CbcMac cbc = new CbcMac(new AesCipher(), parameters.Key);
            cbc.Initialize();

            int index = offset;
            int blockSize = (ctr.GetBlockSize() / 8);
            ICryptoTransform tmpTransform;

            byte[] tmp, tmp2;
            bool ok;

            if (encrypting)
            {
                tmpTransform = ctr.CreateEncryptor();

                // The MAC is computed over the plaintext, so it must run before the in-place
                // encryption below overwrites the buffer.
                tmp = ComputeCbcMac(parameters, cbc, buffer, offset, length);
                try
                {
                    // Encrypting the MAC consumes counter 0; this has to precede the data blocks
                    // so that they use counters 1 and up.
                    tmpTransform.TransformBlock(tmp, 0, tmp.Length, tmp, 0);
                }
                catch (System.Exception ex)
                {
                    throw new CryptographicException(ex.ToString());
                }
                // Only the first TagSize bytes of the encrypted MAC form the tag.
                Array.Copy(tmp, 0, parameters.Tag, 0, parameters.TagSize);

                // The bound always leaves the last block, whether full or partial, for
                // TransformFinalBlock. Example: with length 20 the loop handles bytes 0..15, and 4
                // bytes remain; with length 32 it handles one block, and 16 remain.
                for (; index < (offset + length) - blockSize; index += blockSize)
                {
                    try
                    {
                        tmpTransform.TransformBlock(buffer, index, tmp.Length, buffer, index);
                    }
                    catch (System.Exception ex)
                    {
                        throw new CryptographicException(ex.ToString());
                    }
                }

                if ((length + offset) - index > 0)
                {
                    // The remainder is zero-padded to a whole block for the final transform; only
                    // the real bytes are copied back at the end.
                    tmp2 = new byte[blockSize];
                    Array.Copy(buffer, index, tmp2, 0, (length + offset) - index);
                }
                else tmp2 = new byte[0];

                try
                {
                    tmp2 = tmpTransform.TransformFinalBlock(tmp2, 0, tmp2.Length);
                }
                catch (System.Exception ex)
                {
                    throw new CryptographicException(ex.ToString());
                }

                Array.Copy(tmp2, 0, buffer, index, (length + offset) - index);


                return;

            }

            tmpTransform = ctr.CreateDecryptor();
            // The tag is padded to a full block so that decrypting it consumes exactly counter
            // block 0 before the data.
            byte[] tag = new byte[blockSize];

            try
            {
                Array.Copy(parameters.Tag, 0, tag, 0, parameters.TagSize);
                tmpTransform.TransformBlock(tag, 0, tag.Length, tag, 0);

                // TransformBlock returns how many bytes it processed, so index then points at the
                // unprocessed tail.
                index += tmpTransform.TransformBlock(buffer, offset, length, buffer, offset);

                // The tail is zero-padded through finalBytes, and only leftover bytes are written
                // back into the buffer.
                int leftover = (length - index + offset);
                byte[] finalBytes = new byte[blockSize];
                Array.Copy(buffer, index, finalBytes, 0, leftover);
                Array.Copy(tmpTransform.TransformFinalBlock(finalBytes, 0, blockSize), 0, buffer, index, leftover);
            }
            catch (System.Exception ex)
            {
                throw new CryptographicException(ex.ToString());
            }

            // The MAC is recomputed over the recovered plaintext; its first TagSize bytes must
            // equal the decrypted tag.
            tmp = ComputeCbcMac(parameters, cbc, buffer, offset, length);

            ok = true;
            for (int i = 0; i < parameters.TagSize; i++)
            {
                if (tmp[i] != tag[i]) ok = false;
            }

            if (!ok) throw new CryptographicException("Failed to decrypt. Invalid Mac.");
        }



        /// <summary>
        /// Feeds the MAC in order: the B0 block, then the associated data (if any) with its length
        /// prefix and zero padding to 16 bytes, then the message. Returns mac.Hash, of which
        /// callers use the first TagSize bytes.
        /// </summary>
        internal static byte[] ComputeCbcMac(CcmParameters parameters, CbcMac mac, byte[] buffer, int offset, int length)
        {
            byte[] b0 = new byte[16];

            bool adata = parameters.AssociatedData != null && parameters.AssociatedData.Length > 0;

            if (adata)
                b0[0] |= 0x40;
            // Bits 3-5 hold (TagSize - 2) / 2 and bits 0-2 hold Q - 1. Example: a 16-byte tag, an
            // 11-byte nonce and associated data give 0x40 | 0x38 | 0x03 = 0x7B.
            b0[0] |= (byte)((((parameters.TagSize - 2) / 2) & 0x7) << 3);
            b0[0] |= (byte)((15 - parameters.Nonce.Length - 1) & 0x7);

            Array.Copy(parameters.Nonce, 0, b0, 1, parameters.Nonce.Length);
            int lengthLength = length;


            int i = 1;
            // Writes the message length big-endian into the last bytes of B0. Example: length 300
            // (0x012C) sets b0[15] = 0x2C and b0[14] = 0x01; a length of 0 writes nothing.
            while (lengthLength > 0)
            {
                b0[b0.Length - i] = (byte)(lengthLength & 0xff);
                lengthLength >>= 8;
                i++;
            }
            mac.TransformBlock(b0, 0, b0.Length, null, 0);

            if (adata)
            {



                int aadataBytes;

                // Lengths below 0xFF00 use a 2-byte prefix; larger ones use the marker 0xFF 0xFE
                // followed by a 4-byte big-endian length.
                if (parameters.AssociatedData.Length < ((1 << 16) - (1 << 8)))
                {
                    aadataBytes = 2;
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 8));
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length));
                }
                else
                {
                    aadataBytes = 6;
                    mac.UpdateByte((byte)(0xff));
                    mac.UpdateByte((byte)(0xfe));
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 24));
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 16));
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length >> 8));
                    mac.UpdateByte((byte)(parameters.AssociatedData.Length));
                }

                mac.TransformBlock(parameters.AssociatedData, 0, parameters.AssociatedData.Length, null, 0);
                // Pads prefix plus data to a 16-byte boundary. Example: 20 bytes of associated
                // data with a 2-byte prefix gives 22 % 16 = 6, so 10 zero bytes follow.
                aadataBytes = (aadataBytes + parameters.AssociatedData.Length) % 16;
                if (aadataBytes != 0)
                {
                    for (int j = aadataBytes; j != 16; j++)
                    {
                        mac.UpdateByte(0x00);
                    }
                }
            }

            mac.TransformFinalBlock(buffer, offset, length);

            return mac.Hash;
        }

    }

}

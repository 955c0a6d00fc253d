/*
 * Encrypts and decrypts data sector by sector in XTS form with AesEngine, as a reusable
 * ICryptoTransform. The key is split in half: the first half yields the data round keys for both
 * directions, and the second yields the tweak keys. For each sector, the tweak is the sector
 * number encrypted under the tweak keys. Every 16-byte block is XORed with the tweak, run through
 * AES, XORed again, and the tweak is then doubled in GF(2^128). After SectorSize / 16 blocks the
 * sector number advances and a new tweak is computed, and a trailing partial block is handled by
 * ciphertext stealing. sector, sectorBlock and tweak persist between calls, so successive
 * TransformBlock calls continue one stream until SetSector restarts it.
 */
using System;
using System.Security.Cryptography;

namespace KerberosClient {
internal class XtsTransform : ICryptoTransform
{
    private const int BlockSize = 16;
    private uint[] tweakKeys;
    private byte[] tweak;
    private long sector;
    private int sectorBlock;
    private bool encrypting;
    protected byte[] block;
    private bool disposed;
    private uint[] encryptKeys = new uint[64];
    private uint[] decryptKeys = new uint[64];

    /// <summary>
    /// Replaced by the round count that ExpandKey returns for the data key; the tweak key uses the
    /// same count, since both halves have the same length.
    /// </summary>
    int rounds = 10;
    public int SectorSize = 512;

    internal XtsTransform(byte[] key)
    {
        // A 32-byte key gives two 16-byte halves, and a 64-byte key gives two 32-byte halves.
        int halfLength = key.Length / 2;
        tweakKeys = new uint[64];
        uint[] unusedKeys = new uint[64];
        block = new byte[BlockSize];

        rounds = AesEngine.ExpandKey(key, 0, halfLength, encryptKeys, decryptKeys);
        // Only the tweak encryption schedule is used; unusedKeys is not read afterwards.
        AesEngine.ExpandKey(key, halfLength, halfLength, tweakKeys, unusedKeys);

    }

    internal XtsTransform(byte[] key, bool encrypt)
        : this(key)
    {
        // Sets the direction for TransformBlock and TransformFinalBlock; EncryptSector and
        // DecryptSector set it themselves.
        encrypting = encrypt;
    }

    public bool IsReusable()
    {
        return true;
    }

    public bool AllowsMultipleBlocks()
    {
        return true;
    }

    public int GetInputBlockSize()
    {
        return BlockSize;
    }

    public int GetOutputBlockSize()
    {
        return BlockSize;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset,
        int inputCount, byte[] outputBuffer, int outputOffset)
    {
        // Only whole blocks are taken and reported as consumed, so 40 bytes becomes 32; a partial
        // tail must come through TransformFinalBlock.
        inputCount = (inputCount / BlockSize) * BlockSize;
        Transform(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset,
        int inputCount)
    {
        // The output has the input's length. A tail that is not a multiple of 16 is allowed here
        // through ciphertext stealing, but a non-empty input under 16 bytes throws.
        byte[] output = new byte[inputCount];
        Transform(inputBuffer, inputOffset, inputCount, output, 0, true);
        return output;
    }

    /// <summary>
    /// Encrypt a specific number of bytes.
    /// </summary>
    /// <param name="data">The data to be encrypted.</param>
    /// <param name="sectorNumber">Sector number to be used in the encryption.</param>
    public void EncryptSector(byte[] data, long sectorNumber)
    {
        encrypting = true;
        SetSector(sectorNumber);
        // Works in place from a fresh tweak for sectorNumber; data longer than SectorSize runs on
        // into the following sector numbers.
        Transform(data, 0, data.Length, data, 0, true);
    }

    /// <summary>
    /// Decrypt a specific number of bytes.
    /// </summary>
    /// <param name="data">The data to be decrypted.</param>
    /// <param name="sectorNumber">Sector number to be used in the decryption.</param>
    public void DecryptSector(byte[] data, long sectorNumber)
    {
        encrypting = false;
        SetSector(sectorNumber);
        Transform(data, 0, data.Length, data, 0, true);
    }

    public void SetSector(long sectorNumber)
    {
        // Restarts at block 0 of the sector with a newly computed tweak, discarding any progress
        // kept from earlier calls.
        sector = sectorNumber;
        sectorBlock = 0;
        tweak = new byte[BlockSize];
        UpdateTweak();
    }

    public void SetSectorSize(int size)
    {
        // Blocks per sector is SectorSize / 16 by integer division, so 512 gives 32. The new size
        // applies from the next boundary check and does not reset sectorBlock.
        SectorSize = size;
    }

    private void UpdateTweak()
    {
        // TextUtil.WriteInt64 puts the sector number into the tweak block, which is then encrypted
        // in place with the tweak keys.
        TextUtil.WriteInt64(sector, tweak, 0, BlockSize);
        AesEngine.EncryptBlock(tweak, tweakKeys, rounds);
    }

    private void MultiplyTweak()
    {
        // The tweak is treated as a 128-bit little-endian number with byte 0 lowest, and is
        // shifted left one bit, with each byte's top bit carried into the next byte.
        byte carry = 0;
        byte nextCarry = 0;

        for (int i = 0; i < BlockSize; i++)
        {
            nextCarry = (byte)((tweak[i] >> 7) & 1);
            tweak[i] = (byte)((tweak[i] << 1) + carry);
            carry = nextCarry;
        }

        // A bit shifted out of byte 15 is folded back by XORing 0x87 into byte 0. For example, a
        // tweak holding only 0x80 in byte 15 becomes 0x87 in byte 0 and zero elsewhere.
        if (nextCarry != 0)
        {
            tweak[0] ^= 0x87;
        }
    }

    private void ProcessBlock()
    {
        if (encrypting)
        {
            AesEngine.EncryptBlock(block, encryptKeys, rounds);
        }
        else
        {
            AesEngine.DecryptBlock(block, decryptKeys, rounds);
        }
    }

    private void Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool isFinal)
    {
        // Empty input produces nothing. Otherwise at least one full block is required, and a
        // partial tail is accepted only on a final call.
        if (inputCount == 0)
        {
            return;
        }
        // make sure we have data to work with
        if (inputCount < BlockSize)
        {
            throw new CryptographicException("Invalid Input.");
        }
        int blockCount = inputCount / BlockSize;
        int remainder = inputCount % BlockSize;
        if ((!isFinal) && (remainder > 0))
        {
            throw new CryptographicException("Invalid Input.");
        }
        // With a partial tail, the last full block is held back for stealing. For example, 40
        // bytes give 2 blocks with remainder 8, so the loop handles 1 block and the tail code
        // handles the other 24 bytes.
        int fullBlocks = remainder == 0 ? blockCount : blockCount - 1;

        // If SetSector was never called, the first call computes a tweak from the current sector
        // value, which is 0 unless it has been changed.
        if (tweak == null)
        {
            tweak = new byte[16];
            UpdateTweak();
        }

        int blockIndex;
        int remaining = inputCount;

        for (blockIndex = 0; (blockIndex < fullBlocks) && (remaining > 0); remaining -= BlockSize, blockIndex++)
        {
            // if we're setting up for encryption/decryption,
            // copy the portion of the input buffer we're interested in
            // encrypt this local copy if appropriate
            System.Array.Copy(input, inputOffset, block, 0, BlockSize);
            inputOffset += BlockSize;

            // The boundary check comes before the block, so with 512-byte sectors the 33rd block
            // moves to the next sector number and tweak.
            if (sectorBlock >= SectorSize / BlockSize)
            {
                sector++;
                sectorBlock = 0;
                UpdateTweak(); //Gets the new tweak
            }
            sectorBlock++;

            // XEX step: XOR with the tweak, AES in the chosen direction, then XOR with the same
            // tweak.
            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            ProcessBlock();

            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            // Each block uses the tweak advanced once for every preceding block in the sector.
            MultiplyTweak();

            System.Array.Copy(block, 0, output, outputOffset, BlockSize);
            outputOffset += BlockSize;
        }
        // When the loop ends exactly on a sector boundary, the next sector's tweak is prepared
        // here, so the stolen blocks or the next call start from it.
        if (sectorBlock >= SectorSize / BlockSize) //For edge cases that haven't generated a new tweak in the loop
        {
            sector++;            
            UpdateTweak();
            sectorBlock = 0;
        }
        // blend result of remainder, and we're done
        if (remainder > 0)
        {
            byte[] savedTweak = new byte[BlockSize];
            // Decrypting must undo the last full block with the next tweak and the partial block
            // with the current tweak, so the current tweak is saved and advanced first; encrypting
            // uses them in the opposite order.
            if (!encrypting)
            {
                System.Array.Copy(tweak, 0, savedTweak, 0, BlockSize);
                MultiplyTweak();
            }

            System.Array.Copy(input, inputOffset, block, 0, BlockSize);
            inputOffset += BlockSize;

            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            ProcessBlock();

            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            if (encrypting)
            {
                MultiplyTweak();
            }

            // The first remainder bytes of the processed full block become the short final output
            // block.
            byte[] tail = new byte[remainder];
            System.Array.Copy(block, 0, tail, 0, remainder);

            // Only the first remainder bytes are overwritten with the partial input; the rest of
            // block keeps the processed bytes just produced, which fill out the last full block.
            System.Array.Copy(input, inputOffset, block, 0, remainder);

            if (!encrypting)
            {
                // Restores the current tweak for the final block when decrypting.
                System.Array.Copy(savedTweak, 0, tweak, 0, BlockSize);
            }

            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            ProcessBlock();

            for (int i = 0; i < BlockSize; i++)
            {
                block[i] ^= tweak[i];
            }

            // The full result goes into the earlier slot and the short tail goes last. For 40
            // bytes, output bytes 16 to 31 get the block and bytes 32 to 39 get the tail.
            System.Array.Copy(block, 0, output, outputOffset, BlockSize);
            outputOffset += BlockSize;
            System.Array.Copy(tail, 0, output, outputOffset, remainder);
        }
    }

    /// <summary>
    /// These ICryptoTransform properties forward to the matching methods above, which report
    /// reusability, multi-block support and 16-byte block sizes.
    /// </summary>
    public virtual bool CanReuseTransform
    {
        get { return IsReusable(); }
    }

    public virtual bool CanTransformMultipleBlocks
    {
        get { return AllowsMultipleBlocks(); }
    }

    public virtual int InputBlockSize
    {
        get { return GetInputBlockSize(); }
    }

    public virtual int OutputBlockSize
    {
        get { return GetOutputBlockSize(); }
    }
    #region IDisposable Members

    /// <summary>
    /// Only sets the disposed flag, once; repeated calls return early, and no resources are
    /// released.
    /// </summary>
    protected virtual void Dispose5(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
    }

    ~XtsTransform() // Destructor
    {
        Dispose5(false);
    }

    public void Dispose()
    {
        Dispose5(true);
    }
    #endregion /* IDisposable */
}
}

/*
 * Encrypts and decrypts data in XTS mode with AES. The key is split into a data half and a tweak
 * half. Each 16-byte block is XORed with a tweak, run through AES, and XORed with the same tweak
 * again; the tweak is then multiplied by x in GF(2^128). The tweak is derived by encrypting the
 * sector number with the tweak key. The sector number advances every sectorSize bytes, counting
 * across calls. A final partial block is handled with ciphertext stealing. It can be used as an
 * ICryptoTransform or, through EncryptSector and DecryptSector, to process one buffer in place.
 */
using System;
using System.Security.Cryptography;
namespace CertificateTools
{
    internal class XtsTransform : ICryptoTransform
    {
        private const int BlockSize = 16;

        private uint[] tweakKeys;
        private byte[] _Tag;
        private long sectorNumber;
        /// <summary>
        /// Counts the blocks already processed in the current sector; once it reaches sectorSize /
        /// 16, the next sector begins.
        /// </summary>
        private int sectorBlock;
        private bool encrypting;
        protected byte[] workBlock;
        private bool disposed;
        private uint[] encKeys = new uint[64];
        private uint[] decKeys = new uint[64];
        private int rounds = 10;
        /// <summary>
        /// In bytes. The default of 512 gives 32 blocks per sector.
        /// </summary>
        public int sectorSize = 512;

        internal XtsTransform(byte[] key)
        {
            // The first half of the key is the data key and the second half is the tweak key.
            // Example: a 64-byte key gives two 32-byte AES keys.
            int keyLength = key.Length / 2;
            tweakKeys = new uint[64];

            uint[] Temp = new uint[64];
            workBlock = new byte[BlockSize];

            // The round count comes from the data key; both halves have the same length, so
            // ComputeTweak reuses it for the tweak key.
            rounds = AesCipher.ExpandKey(key, 0, keyLength, encKeys, decKeys);
            // Only the tweak key's encryption schedule is needed, because the tweak is only ever
            // encrypted; Temp absorbs the other schedule.
            AesCipher.ExpandKey(key, keyLength, keyLength, tweakKeys, Temp);
        }

        internal XtsTransform(byte[] key, bool encrypt)
            : this(key)
        {
            // encrypting defaults to false, so the key-only constructor produces a decrypting
            // transform.
            encrypting = encrypt;
        }

        public bool IsReusable()
        {
            return true;
        }

        public bool SupportsMultipleBlocks()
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

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            //round the input down to whole blocks
            inputCount = (inputCount / BlockSize) * BlockSize;
            // After rounding down, the count is a whole number of blocks, so the non-final path
            // never sees a partial block.
            Process(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);

            return inputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] rgb = new byte[inputCount];
            // Input of 0 bytes returns an empty array and 1 to 15 bytes throws; longer input with
            // a partial tail uses ciphertext stealing.
            Process(inputBuffer, inputOffset, inputCount, rgb, 0, true);

            return rgb;
        }


        public void EncryptSector(byte[] rgbInPlace, long differentiator)
        {
            // Sets the direction, restarts the tweak at the given sector, and processes the whole
            // buffer in place as a final call.
            encrypting = true;

            SetSectorNumber(differentiator);
            Process(rgbInPlace, 0, rgbInPlace.Length, rgbInPlace, 0, true);
        }

        public void DecryptSector(byte[] rgbInPlace, long differentiator)
        {
            encrypting = false;

            SetSectorNumber(differentiator);
            Process(rgbInPlace, 0, rgbInPlace.Length, rgbInPlace, 0, true);
        }

        public void SetSectorNumber(long differentiator)
        {
            sectorNumber = differentiator;
            sectorBlock = 0;
            // A fresh tweak block and a zeroed sectorBlock start the sector from its first block.
            _Tag = new byte[BlockSize];

            ComputeTweak();
        }

        public void SetSectorSize(int value)
        {
            sectorSize = value;
        }

        private void ComputeTweak()
        {
            // Writes sectorNumber into the 16-byte block, which is then encrypted with the tweak
            // key to form the tweak.
            StringUtil.PutInt64(sectorNumber, _Tag, 0, BlockSize);
            AesCipher.EncryptBlock(_Tag, tweakKeys, rounds);
        }

        private void NextTweak()
        {
            byte cin = 0;
            byte cout = 0;

            // Shifts the 128-bit value left by one, treating byte 0 as least significant. Example:
            // byte 0 = 0x80 becomes 0x00 and carries 1 into byte 1. A carry out of byte 15 folds
            // back into byte 0 as 0x87.
            for (int i = 0; i < BlockSize; i++)
            {
                cout = (byte)((_Tag[i] >> 7) & 0x1);
                _Tag[i] = (byte)(((_Tag[i] << 1) + cin) & 0xff);
                cin = cout;
            }

            if (cout != 0)
                _Tag[0] ^= 0x87;
        }

        private void CryptBlock()
        {
            if (encrypting)
                AesCipher.EncryptBlock(workBlock, encKeys, rounds);
            else
                AesCipher.DecryptBlock(workBlock, decKeys, rounds);
        }

        private void Process(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset, bool final)
        {
            // An empty input returns at once; otherwise at least one full block is required even
            // on the final call.
            if (inputCount == 0) return;
            if (inputCount < BlockSize) throw new System.Security.Cryptography.CryptographicException("Invalid Input.");

            int full_blocks = inputCount / BlockSize;
            int last_bytes = inputCount % BlockSize;

            if (!final && last_bytes > 0)
            {
                throw new CryptographicException("Invalid Input.");
            }

            // When a partial tail exists, the last full block is held back for stealing. Example:
            // 40 bytes gives 2 full blocks and 8 tail bytes, so the loop processes only 1 block.
            int wholeBlocks = (last_bytes == 0 ? full_blocks : full_blocks - 1);

            // If no sector was set, the tweak is computed lazily from sectorNumber, which starts
            // at 0.
            if (_Tag == null)
            {
                _Tag = new byte[BlockSize];
                ComputeTweak();
            }
            int i, todo;

            todo = inputCount;
            for (i = 0; i < wholeBlocks && todo > 0; (todo) -= BlockSize, i++)
            {
                Array.Copy(inputBuffer, inputOffset, workBlock, 0, BlockSize);
                inputOffset += BlockSize;

                // Counting across calls, every sectorSize bytes the sector number advances and the
                // tweak is recomputed. The first block of a sector keeps the current tweak.
                if (sectorBlock >= sectorSize / BlockSize)
                {
                    sectorNumber++;
                    sectorBlock = 0;
                    ComputeTweak();
                }
                sectorBlock++;
                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];
                CryptBlock();
                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];

                NextTweak();

                Array.Copy(workBlock, 0, outputBuffer, outputOffset, BlockSize);
                outputOffset += BlockSize;

            }

            // If the loop ended exactly on a sector boundary, the sector is advanced here, so both
            // the stealing step and the next call start with the new tweak.
            if (sectorBlock >= sectorSize / BlockSize)
            {
                sectorNumber++;
                ComputeTweak();
                sectorBlock = 0;
            }
            if (last_bytes > 0)
            {
                byte[] Htemp = new byte[BlockSize];

                // Decryption uses the tweaks in swapped order: it saves the current tweak T in
                // Htemp, decrypts the held-back full block with the next tweak, and later restores
                // T for the combined block.
                if (!encrypting)
                {
                    Array.Copy(_Tag, 0, Htemp, 0, BlockSize);
                    NextTweak();
                }

                Array.Copy(inputBuffer, inputOffset, workBlock, 0, BlockSize);
                inputOffset += BlockSize;

                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];
                CryptBlock();
                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];

                // Encryption uses the current tweak for the held-back block and the next tweak for
                // the combined block.
                if (encrypting)
                    NextTweak();

                byte[] additionalBytes = new byte[last_bytes];
                Array.Copy(workBlock, 0, additionalBytes, 0, last_bytes);

                // The tail bytes overwrite the start of workBlock; the remaining bytes keep the
                // stolen ciphertext, forming one full block.
                Array.Copy(inputBuffer, inputOffset, workBlock, 0, last_bytes);

                if (!encrypting)
                {
                    Array.Copy(Htemp, 0, _Tag, 0, BlockSize);
                }

                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];
                CryptBlock();
                for (int j = 0; j < BlockSize; j++) workBlock[j] ^= _Tag[j];

                // The combined block is written in the second-to-last position and the truncated
                // block follows it. Each input is read before the output over it is written, so
                // in-place buffers work.
                Array.Copy(workBlock, 0, outputBuffer, outputOffset, BlockSize);
                outputOffset += BlockSize;

                Array.Copy(additionalBytes, 0, outputBuffer, outputOffset, last_bytes);
            }
        }

        public virtual bool CanReuseTransform
        {
            get { return IsReusable(); }
        }

        public virtual bool CanTransformMultipleBlocks
        {
            get { return SupportsMultipleBlocks(); }
        }

        public virtual int InputBlockSize
        {
            get { return GetInputBlockSize(); }
        }

        public virtual int OutputBlockSize
        {
            get { return GetOutputBlockSize(); }
        }

        protected virtual void Dispose2(bool disposing)
        {
            if (disposed) return;

            disposed = true;
        }
        ~XtsTransform()
        {
            Dispose2(false);
        }
        public void Dispose()
        {
            Dispose2(true);
        }
    }
}

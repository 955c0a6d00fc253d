/*
 * Encrypts or decrypts a stream with AES in CBC mode using zero padding, and writes or reads the
 * small header that carries the key-derivation exponent, an optional password verifier and the
 * salt. The constructor picks the direction and puts random salt at the start of CBCState; when
 * reading, ParseHeader replaces that salt and the exponent with the stored values. DeriveKey turns
 * cil and kIterations into the key, or SetKey supplies one. Both must run after the header step
 * and before Process or ProcessAsync, which build the cipher from CBCState and key. The IV used is
 * the salt followed by zero bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace Archiving
{
    internal sealed class AesStreamCipher : CipherBase
    {
        // Is encrypting or decrypting
        bool encrypt;

        // The AES derived key
        private byte[] key;

        // Block size in bytes for CBC state encryption
        private int BlockSize = 16;
        
        // Power of two of the hashing rounds used to derive the key from the password
        private int kIterations = 19;

        // CBC initialization vector, its first bytes hold the salt
        private byte[] CBCState = new byte[16];

        // Salt size in bytes
        private int SaltSize = 8;

        // Used when reading/writing encryption header data
        private int pwvSize_ = 0;
        /// <summary>
        /// Starts as EmptyBytes.qb; ParseHeader replaces it with a larger array when the header
        /// declares more verifier bytes than it holds.
        /// </summary>
        private byte[] passwordVerifier = EmptyBytes.qb;

        /// <summary>
        /// e true encrypts and false decrypts. Fresh random salt goes into CBCState even for
        /// decryption, where a later ParseHeader call overwrites it.
        /// </summary>
        public AesStreamCipher(bool e) : base(0x6F10701L)
        {
            encrypt = e;
            try
            {
                GenerateSalt();
            }
            catch (CryptographicException ex)
            {
                // Failures from the random generator surface as ArchiveException.
                throw new ArchiveException((Exception)ex);
            }
        }

        public override void Process()
        {
            IInputStream2 inputStream = t(0);
            IOutputStream2 outputStream = X(0);
            try
            {             
                // Mode, IV, key and padding are taken from the fields at this moment, so
                // ParseHeader or BuildHeader, and then DeriveKey or SetKey, must already have run.
                SymmetricAlgorithm encryptor = CryptoHelper.X("AES256");
                CryptoHelper.d(encryptor, CipherMode.CBC);
                CryptoHelper.A(encryptor, CBCState);
                CryptoHelper.K(encryptor, key);
                CryptoHelper.t(encryptor, PaddingMode.Zeros);

                ICryptoTransform transform = null;
                if (encrypt)
                {
                    transform = encryptor.CreateEncryptor();
                }
                else
                {
                    transform = encryptor.CreateDecryptor();
                }

                byte[] indata = new byte[this.BlockSize];
                byte[] outdata = new byte[this.BlockSize];
                // ReadBlock fills the whole buffer unless the input ends, so the loop sees only
                // full 16-byte blocks and the first short count marks the end. Example: 37 input
                // bytes give two loop passes (32 bytes) and then readIn 5.
                int readIn = ReadBlock(inputStream, indata, this.BlockSize);
                while (readIn == this.BlockSize)
                {
                    int written = 0;
                    try
                    {
                        // Only the count returned here is written, because TransformBlock reports
                        // how many bytes it produced.
                        written = transform.TransformBlock(indata, 0, readIn, outdata, 0);
                    }
                    catch (Exception ex)
                    {
                        throw new ArchiveException(ex);
                    }
                    outputStream.Write(outdata, 0, written);
                    readIn = ReadBlock(inputStream, indata, this.BlockSize);
                }

                // Last data
                if (readIn > 0)
                {
                    // TransformFinalBlock will padZeros() indata
                    try
                    {
                        // With zero padding the 5 leftover bytes of the example fill one 16-byte
                        // block, giving 48 output bytes in all. When the input length is an exact
                        // multiple of 16, readIn ends at 0 and no final transform runs.
                        outdata = transform.TransformFinalBlock(indata, 0, readIn);
                    }
                    catch (Exception ex)
                    {
                        throw new ArchiveException(ex);
                    }
                    outputStream.Write(outdata, 0, outdata.Length);
                }
            }

            catch (CryptographicException ex)
            {
                // Wraps cryptographic failures raised while the cipher is set up.
                throw new ArchiveException((Exception)ex);
            }
        }

        /// <summary>
        /// Follows the same steps as Process, with reads and writes awaited; a change to either
        /// method must be made in both.
        /// </summary>
        public override async System.Threading.Tasks.Task ProcessAsync()
        {
            IInputStream2 inputStream = t(0);
            IOutputStream2 outputStream = X(0);
            try
            {             
                SymmetricAlgorithm encryptor = CryptoHelper.X("AES256");
                CryptoHelper.d(encryptor, CipherMode.CBC);
                CryptoHelper.A(encryptor, CBCState);
                CryptoHelper.K(encryptor, key);
                CryptoHelper.t(encryptor, PaddingMode.Zeros);

                ICryptoTransform transform = null;
                if (encrypt)
                {
                    transform = encryptor.CreateEncryptor();
                }
                else
                {
                    transform = encryptor.CreateDecryptor();
                }

                byte[] indata = new byte[this.BlockSize];
                byte[] outdata = new byte[this.BlockSize];
                int readIn = await ReadBlockAsync(inputStream, indata, this.BlockSize);
                while (readIn == this.BlockSize)
                {
                    int written = 0;
                    try
                    {
                        written = transform.TransformBlock(indata, 0, readIn, outdata, 0);
                    }
                    catch (Exception ex)
                    {
                        throw new ArchiveException(ex);
                    }
                    await outputStream.WriteBytesAsync(outdata, 0, written);
                    readIn = await ReadBlockAsync(inputStream, indata, this.BlockSize);
                }

                // Last data
                if (readIn > 0)
                {
                    // TransformFinalBlock will padZeros() indata
                    try
                    {
                        outdata = transform.TransformFinalBlock(indata, 0, readIn);
                    }
                    catch (Exception ex)
                    {
                        throw new ArchiveException(ex);
                    }
                    await outputStream.WriteBytesAsync(outdata, 0, outdata.Length);
                }
                encryptor = null;
                transform = null;
                indata = null;
                outdata = null;
            }

            catch (CryptographicException ex)
            {
                throw new ArchiveException((Exception)ex);
            }
        }

        /// <summary>
        /// Repeats reads until size bytes are collected or Read returns zero or less, so a stream
        /// that delivers data in small pieces still yields full blocks. The result is below size
        /// only at the end of input.
        /// </summary>
        private static int ReadBlock(IInputStream2 input, byte[] block, int size)
        {
            int total = 0;
            while (total < size)
            {
                int n = input.Read(block, total, size - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }

        /// <summary>
        /// Async counterpart of ReadBlock with the same stopping rule.
        /// </summary>
        private static async System.Threading.Tasks.Task<int> ReadBlockAsync(IInputStream2 input, byte[] block, int size)
        {
            int total = 0;
            while (total < size)
            {
                int n = await input.ReadAsync(block, total, size - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }

        /// <summary>
        /// Reports that this cipher has a header, which BuildHeader writes and ParseHeader reads.
        /// </summary>
        public override bool HasHeader()
        {
            return true;
        }

        // Header layout
        // -------------
        // 1 byte    Iteration exponent (bits 0-5), password verifier flag (bit 7), salt flag (bit 6)
        // 1 byte    Password verifier size - 1 (high nibble), salt size - 1 (low nibble); only when a flag is set
        // n bytes   Password verifier
        // n bytes   Salt
        public override byte[] BuildHeader()
        {
            // Clears the IV bytes after the salt so the IV matches what ParseHeader rebuilds,
            // since that method restores only the salt bytes and zeros the rest.
            for (int i = SaltSize; i < CBCState.Length; i++)
            {
                CBCState[i] = 0;
            }

            // The exponent is fixed at 19 when writing, which means 2^19 = 524288 hashing rounds
            // in DeriveKey. It must fit in six bits, so at most 63.
            kIterations = 19;

            ByteBuffer2 stream = new ByteBuffer2();

            // With the defaults, pwvSize_ 0 and SaltSize 8 give 19 | 0 | 64 = 83, which is 0x53.
            byte kIter = (byte)(kIterations | (((pwvSize_ == 0) ? 0 : 1) << 7) | (((this.SaltSize == 0) ? 0 : 1) << 6));
            stream.BE((int)kIter);

            // With neither a verifier nor salt, the header is only this one byte.
            if (pwvSize_ == 0 && this.SaltSize == 0)
                return stream.y();
            else
            {
                byte pws = (byte)((pwvSize_ == 0) ? 0 : pwvSize_ - 1);
                byte ss = (byte)((this.SaltSize == 0) ? 0 : this.SaltSize - 1);
                // Each size is stored minus one in a nibble, so sizes 1 to 16 fit. Salt 8 and no
                // verifier give 0x07, so the default header is 0x53, 0x07 and the 8 salt bytes, 10
                // bytes in all.
                byte sizes = (byte)((int)(pws << 4) | ss);

                stream.BE((int)sizes);

                if (pwvSize_ > 0)
                {
                    stream.E(passwordVerifier, 0, pwvSize_);
                }

                if (this.SaltSize > 0)
                {
                    stream.E(CBCState, 0, this.SaltSize);
                }

                return stream.y();
            }
        }

        public override void ParseHeader(byte[] indata)
        {
            // State from any earlier header is cleared first, so an early return leaves no
            // verifier and an all-zero IV.
            pwvSize_ = 0;
            kIterations = 0;
            for (int i = 0; i < passwordVerifier.Length; i++)
            {
                passwordVerifier[i] = 0;
            }
            for (int i = 0; i < CBCState.Length; i++)
            {
                CBCState[i] = 0;
            }

            int index = 0;

            if (indata.Length < 1)
            {
                throw new ArchiveException(new InvalidDataException("Encryption header is truncated."));
            }

            byte kIter = indata[index];
            // The low six bits hold the exponent that DeriveKey uses.
            kIterations = (int)(kIter & 63);

            // With both flags clear there is no size byte. SaltSize keeps its current value and
            // the IV stays all zero.
            if ((kIter & 0xC0) == 0)
                return;

            // Each flag adds 1, and the nibble read below adds the stored size minus one,
            // reversing BuildHeader: flag 1 and nibble 7 give 8.
            pwvSize_ = (kIter >> 7) & 1;
            this.SaltSize = (kIter >> 6) & 1;

            index++;
            if (indata.Length < index + 1)
            {
                throw new ArchiveException(new InvalidDataException("Encryption header is truncated."));
            }
            byte sizes = indata[index];
            pwvSize_ += (int)(sizes >> 4);
            this.SaltSize += (int)(sizes & 0xF);

            // Guards the copy into the 16-byte CBCState below.
            if (this.SaltSize > CBCState.Length)
            {
                throw new ArchiveException(new InvalidDataException("Encryption header salt size is invalid."));
            }

            index++;
            // Checks that all verifier and salt bytes are present before any are copied. For the
            // default header, index is 2 and 2 + 0 + 8 = 10 bytes are needed.
            if (indata.Length < index + this.pwvSize_ + this.SaltSize)
            {
                throw new ArchiveException(new InvalidDataException("Encryption header is truncated."));
            }
            // The array is replaced only when it is too small, so a larger existing array is
            // reused.
            if (passwordVerifier.Length < this.pwvSize_)
            {
                passwordVerifier = new byte[this.pwvSize_];
            }
            for (int i = 0; i < this.pwvSize_; index++, i++)
            {
                passwordVerifier[i] = indata[index];
            }
            // The salt fills the start of the IV; the remaining IV bytes stay zero from the reset
            // above.
            for (int i = 0; i < this.SaltSize; index++, i++)
            {
                CBCState[i] = indata[index];
            }
        }

        /// <summary>
        /// Sets the key directly instead of deriving it. The array is kept by reference, so later
        /// changes by the caller show through.
        /// </summary>
        public void SetKey(byte[] bytes)
        {
            this.key = bytes;
        }

        public byte[] GetKey()
        {
            return key;
        }

        /// <summary>
        /// Builds the key by hashing the UTF-16 bytes of cil followed by an 8-byte counter,
        /// 2^kIterations times, as one continuous hash input. This is why kIterations must already
        /// be set by BuildHeader or ParseHeader.
        /// </summary>
        public void DeriveKey()
        {
            HashAlgorithm hmacSHA1 = CryptoHelper.P("sha256");

            byte[] indata = null;
            indata = System.Text.Encoding.Unicode.GetBytes(cil);
            byte[] transform = null;
            // TransformBlock copies its input into this output buffer, so the buffer must hold the
            // longer of the password bytes and the 8-byte counter. Its contents are not used
            // afterwards.
            if (indata.Length > 8)
            {
                transform = new byte[indata.Length];
            }
            else
            {
                transform = new byte[8];
            }
            // The shift is done in int and widened to long. Exponent 19 gives 524288 rounds;
            // exponent 0 gives one round.
            long limit = 1 << kIterations;
            byte[] count = new byte[8];
            for (long i = 0; i < limit; i++)
            {
                hmacSHA1.TransformBlock(indata, 0, indata.Length, transform, 0);
                hmacSHA1.TransformBlock(count, 0, 8, transform, 0);
                // Increments the counter as a little-endian 64-bit number. Byte 0 rises each
                // round, and a wrap from 255 to 0 carries into the next byte, so after 256 rounds
                // the counter reads 00 01 00 and so on.
                for (int j = 0; j < 8; j++)
                {
                    if ((++count[j] & 0xFF) != 0)
                    {
                        break;
                    }
                }
            }
            // The empty final block ends the hash computation, and the key is then set from the
            // finished hash object.
            hmacSHA1.TransformFinalBlock(EmptyBytes.qb, 0, 0);
            key = CryptoHelper.K(hmacSHA1);
        }

        /// <summary>
        /// Fills the first SaltSize bytes of CBCState with random bytes. Later bytes are left
        /// unchanged here, and BuildHeader zeros them.
        /// </summary>
        private void GenerateSalt()
        {
            byte[] saltItem = new byte[this.SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(saltItem);
            }

            // place salt into saltvalue for encryption processes
            for (int i = 0; i < this.SaltSize; i++)
            {
                CBCState[i] = saltItem[i];
            }
        }
    }
}

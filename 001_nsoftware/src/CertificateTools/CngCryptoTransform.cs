/*
 * Adapts a CngBlockEngine to ICryptoTransform. The constructor initializes the engine with key,
 * IV, direction, mode, padding and feedback size. TransformBlock passes non-final chunks with the
 * final flag off, and TransformFinalBlock sends the last chunk with it on and returns a copy
 * trimmed to the bytes written. The tweak, data unit and implementation setters go straight to the
 * engine, and Dispose releases it.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace CertificateTools
{
    class CngCryptoTransform : ICryptoTransform
    {
        CngBlockEngine impl = new CngBlockEngine();
        private bool encrypting;

        public int InputBlockSize
        {
            get { return 128; }
        }

        public int OutputBlockSize
        {
            get { return 128; }
        }

        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        public bool CanReuseTransform
        {
            get { return true; }
        }

        public CngCryptoTransform(byte[] key, byte[] iv, bool encrypting, CipherMode mode, PaddingMode padding, int feedback)
        {
            this.encrypting = encrypting;
            impl.Initialize(key, iv, encrypting, mode, padding, feedback);
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (encrypting)
            {
                return impl.Encrypt(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
            }
            return impl.Decrypt(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            int writtenCipher = 0;

            // CFB without padding cannot take a partial final block. The input is zero-extended to
            // whole blocks, e.g. 20 bytes with a 16-byte block become 32, and only the first 20
            // output bytes are returned.
            if (impl.GetMode() == CipherMode.CFB && impl.GetPadding() == PaddingMode.None)
            {
                // Pad the input to the block size manually
                // and trim the output back to the input length.
                int blockSize = impl.GetBlockSize();
                if (inputCount % blockSize != 0)
                {
                    byte[] paddedInput = new byte[((inputCount / blockSize) + 1) * blockSize];
                    Array.Copy(inputBuffer, inputOffset, paddedInput, 0, inputCount);
                    byte[] paddedOut = new byte[paddedInput.Length];

                    if (encrypting)
                        writtenCipher = impl.Encrypt(paddedInput, 0, paddedInput.Length, paddedOut, 0, true);
                    else
                        writtenCipher = impl.Decrypt(paddedInput, 0, paddedInput.Length, paddedOut, 0, true);

                    byte[] outputBufferTrimmed = new byte[inputCount];
                    Array.Copy(paddedOut, 0, outputBufferTrimmed, 0, inputCount);
                    return outputBufferTrimmed;
                }
                   
            }

            // allocate output buffer
            byte[] outputBuffer;
            if (encrypting)
            {
                // Encryption gets one extra 16-byte block of room in case the engine adds padding;
                // the result is then cut to the count the engine reports.
                outputBuffer = new byte[inputCount + (128 / 8)];
                writtenCipher = impl.Encrypt(inputBuffer, inputOffset, inputCount, outputBuffer, 0, true);
            }
            else
            {
                outputBuffer = new byte[inputCount];
                writtenCipher = impl.Decrypt(inputBuffer, inputOffset, inputCount, outputBuffer, 0, true);
            }

            // trim output buffer
            byte[] result = new byte[writtenCipher];
            Array.Copy(outputBuffer, 0, result, 0, writtenCipher);
            return result;
        }

        public void SetDataUnitLength(int s)
        {
            impl.SetDataUnitLength(s);
        }

        public void SetInitialTweak(long s)
        {
            impl.SetInitialTweak(s);
        }

        public void SetWinImplementation(bool r)
        {
            impl.SetWinImplementation(r);
        }

        public void Dispose()
        {
            // No finalizer is declared, so the engine is released only when a caller disposes the
            // transform.
            impl.Release();
            GC.SuppressFinalize(this);
        }
    }
}

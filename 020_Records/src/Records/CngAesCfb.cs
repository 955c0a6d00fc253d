/*
 * Runs AES in CFB mode through the Windows CNG native layer on one buffer, encrypting or
 * decrypting as asked. ProcessAesCfb opens an AES provider, sets the chaining mode, sets the
 * feedback size as the message block length, and creates a key from the raw key bytes. It then
 * makes one Encrypt or Decrypt call. The native call works on a whole number of 16-byte blocks,
 * and the result is cut back to the input length. Any nonzero status becomes an exception, and the
 * finally block releases whichever native handles were obtained, whether or not a step fails.
 */
using System;
using System.Text;

namespace Records
{
  internal sealed class CngAesCfb
  {
    public static byte[] ProcessAesCfb(byte[] key, int keyLength, byte[] iv, int feedbackBits, byte[] data, bool encrypt)
    {
      IntPtr algorithmHandle = IntPtr.Zero;
      IntPtr keyHandle = IntPtr.Zero;
      int status = 0;
      byte[] result;
      // The native calls get a clone, so any change they make to the IV buffer never reaches the
      // caller's array.
      byte[] ivCopy = (byte[])iv.Clone();
      try
      {
        if ((status = CngNative.OpenAlgorithmProvider(out algorithmHandle, "AES", null, 0)) != 0)
        {
          throw new Exception("Cannot open AES algorithm provider.");
        }

        byte[] chainingMode = Encoding.Unicode.GetBytes("ChainingModeCFB");
        if ((status = CngNative.SetProperty(algorithmHandle, "ChainingMode", chainingMode, chainingMode.Length, 0)) != 0)
        {
          throw new Exception("Cannot set cipher mode.");
        }

        // The block length is written as a 4-byte little-endian integer counting feedback bytes;
        // feedbackBits 128 gives {16, 0, 0, 0}. Only the low byte is set, so the byte count must
        // fit in 255.
        byte[] blockLength = new byte[] { (byte)(feedbackBits / 8), 0, 0, 0 };
        if ((status = CngNative.SetProperty(algorithmHandle, "MessageBlockLength", blockLength, blockLength.Length, 0)) != 0)
        {
          throw new Exception("Cannot set feed back size.");
        }

        if ((status = CngNative.GenerateSymmetricKey(algorithmHandle, out keyHandle, null, 0, key, keyLength, 0)) != 0)
        {
          throw new Exception("Cannot creates the key object.");
        }

        int written;
        int blockSize = 16;
        if (encrypt)
        {
          // Example: 20 bytes of data give remainder 4 and a 32-byte output buffer, which is
          // trimmed back to 20 bytes afterwards.
          int remainder = data.Length % blockSize;
          if (remainder > 0)
          {
            result = new byte[data.Length + blockSize - remainder];
          }
          else
          {
            result = new byte[data.Length];
          }

          // The last argument is passed as 1 only when data is not a whole number of blocks, and
          // the result buffer is rounded up to a block multiple, then cut back to the data
          // length.
          if ((status = CngNative.Encrypt(keyHandle, data, data.Length, IntPtr.Zero, ivCopy, ivCopy != null ? ivCopy.Length : 0, result, result.Length, out written, remainder > 0 ? 1 : 0)) != 0)
          {
            throw new Exception("Failed to encrypt.");
          }

          if (data.Length < result.Length)
          {
            byte[] trimmed = new byte[data.Length];
            Array.Copy(result, trimmed, trimmed.Length);
            result = trimmed;
          }
        }
        else
        {
          int remainder = data.Length % blockSize;
          byte[] input = data;
          // A ciphertext that is not a block multiple is padded with zero bytes. In CFB each
          // plaintext byte depends only on the ciphertext up to that byte, so the padding changes
          // only output that is cut off below.
          if (remainder > 0)
          {
            input = new byte[data.Length + blockSize - remainder];
            Array.Copy(data, input, data.Length);
          }

          result = new byte[input.Length];
          if ((status = CngNative.Decrypt(keyHandle, input, input.Length, IntPtr.Zero, ivCopy, ivCopy != null ? ivCopy.Length : 0, result, result.Length, out written, 0)) != 0)
          {
            throw new Exception("Failed to decrypt data.");
          }

          if (data.Length < result.Length)
          {
            byte[] trimmed = new byte[data.Length];
            Array.Copy(result, trimmed, trimmed.Length);
            result = trimmed;
          }
        }
      }
      finally
      {
        // Each handle is still IntPtr.Zero unless its creating call set it, so only handles that
        // were obtained are closed.
        if (algorithmHandle != IntPtr.Zero)
          CngNative.CloseAlgorithmProvider(algorithmHandle, 0);
        if (keyHandle != IntPtr.Zero)
          CngNative.DestroyKey(keyHandle);
      }

      return result;
    }
  }
}

/*
 * Encrypts a byte stream in the Zip AES layout and passes the result to a wrapped output sink. The
 * constructor derives the key material, then writes the salt and password verifier ahead of any
 * data. Writes are encrypted in whole 16-byte CTR blocks; up to 15 leftover plaintext bytes wait
 * in a shared block buffer between calls, and each ciphertext block is fed to the HMAC after
 * encryption. Finishing encrypts and emits the partial tail, then appends the first 10 bytes of
 * the HMAC and marks the stream finished, after which Write and Close throw.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using XmlEncryption;

namespace XmlEncryption
{
  internal sealed class AesEncryptStream : OutputSink
  {
    /// <summary>
    /// Y is called with the password bytes and the strength before the four getters are read; the
    /// resulting key arrays then key the CTR cipher and the HMAC, and any failure is rethrown as an
    /// IOException.
    /// </summary>
    private void InitializeCrypto(int f_c, byte[] f_p, EncryptionData f_q)
    {
      AesStrength eEs = new AesStrength(f_c);
      f_q.Y(f_p, eEs);
      Salt = f_q.o();
      AesKey = f_q.p();
      HmacKey = f_q.a();
      PasswordVerifier = f_q.e();
      try
      {
        CtrCipher = new AesCtrCipher(AesKey);
        Hmac = CryptoHelper.j("hmacsha1");
        CryptoHelper.L(Hmac, HmacKey);
        // Resets the HMAC state so the digest covers only ciphertext written by this instance.
        Hmac.Initialize();
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
    }

    internal OutputSink Output = null;

    internal byte[] AesKey = null;

    internal byte[] HmacKey = null;

    internal byte[] Salt = null;

    internal byte[] PasswordVerifier = null;

    internal AesCtrCipher CtrCipher = null;

    internal KeyedHashAlgorithm Hmac = null;

    /// <summary>
    /// Counts only the salt, the verifier and the 10-byte trailer; ciphertext written by Write is
    /// not added here.
    /// </summary>
    internal int BytesWritten = 0;

    internal bool IsFinished = false;

    /// <summary>
    /// Holds plaintext that does not yet fill a block; BufferedLength stays between 0 and 15
    /// between calls and reaches 16 only just before that block is flushed.
    /// </summary>
    internal byte[] BlockBuffer = new byte[16];

    internal int BufferedLength = 0;

    public AesEncryptStream(OutputSink f_c, int f_p, byte[] f_q, EncryptionData f_r)
    {
      Output = f_c;
      try
      {
        InitializeCrypto(f_p, f_q, f_r);
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
      // The header goes straight to the wrapped sink, neither encrypted nor hashed.
      f_c.Write(Salt, 0, Salt.Length);
      f_c.Write(PasswordVerifier, 0, PasswordVerifier.Length);
      BytesWritten += Salt.Length + PasswordVerifier.Length;
    }

    public int GetBytesWritten()
    {
      return BytesWritten;
    }

    public void SetLeaveOpen(bool f_c)
    {
    }

    public void Write(byte[] f_c, int f_p, int f_q)
    {
      if (IsFinished)
        throw new IOException("Zip AES output was already finished.");
      try
      {
        // A pending partial block is topped up first so that every block handed to the cipher is a
        // full 16 bytes until finishing.
        if (BufferedLength > 0)
        {
          int num = 0;
          num = 16 - BufferedLength;
          if (f_q < num)
            num = f_q;
          Array.Copy(f_c, f_p, BlockBuffer, BufferedLength, num);
          BufferedLength += num;
          if (BufferedLength == 16)
          {
            CtrCipher.Encrypt(BlockBuffer);
            byte[] outputBuffer = new byte[BlockBuffer.Length];
            Hmac.TransformBlock(BlockBuffer, 0, BlockBuffer.Length, outputBuffer, 0);
            Output.Write(BlockBuffer, 0, 16);
            BufferedLength = 0;
          }
          f_p += num;
          f_q -= num;
        }
        // Returns when the incoming bytes only partly filled the buffer or exactly completed it.
        if (f_q <= 0)
          return;
        // Takes the largest multiple of 16 that remains: with 5 bytes buffered and 30 written, 11
        // complete the block, 19 remain, 16 are encrypted here and 3 are buffered.
        int num1 = f_q - f_q % 16;
        if (num1 > 0)
        {
          byte[] f_c1 = StringUtils.m(f_c, f_p, num1);
          CtrCipher.Encrypt(f_c1);
          // The HMAC is computed over the ciphertext, in place, after encryption.
          Hmac.TransformBlock(f_c1, 0, f_c1.Length, f_c1, 0);
          Output.Write(f_c1, 0, f_c1.Length);
        }
        Array.Copy(f_c, f_p + num1, BlockBuffer, 0, f_q % 16);
        BufferedLength = f_q % 16;
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
    }

    /// <summary>
    /// Follows the same steps as Write but awaits the sink writes.
    /// </summary>
    public async Task WriteAsync(byte[] f_c, int f_p, int f_q)
    {
      if (IsFinished)
        throw new IOException("Zip AES output was already finished.");
      try
      {
        if (BufferedLength > 0)
        {
          int num = 0;
          num = 16 - BufferedLength;
          if (f_q < num)
            num = f_q;
          Array.Copy(f_c, f_p, BlockBuffer, BufferedLength, num);
          BufferedLength += num;
          if (BufferedLength == 16)
          {
            CtrCipher.Encrypt(BlockBuffer);
            byte[] outputBuffer = new byte[BlockBuffer.Length];
            Hmac.TransformBlock(BlockBuffer, 0, BlockBuffer.Length, outputBuffer, 0);
            await Output.WriteAsync(BlockBuffer, 0, 16).ConfigureAwait(false);
            BufferedLength = 0;
          }
          f_p += num;
          f_q -= num;
        }
        if (f_q > 0)
        {
          int num1 = f_q - f_q % 16;
          if (num1 > 0)
          {
            byte[] f_c1 = StringUtils.m(f_c, f_p, num1);
            CtrCipher.Encrypt(f_c1);
            Hmac.TransformBlock(f_c1, 0, f_c1.Length, f_c1, 0);
            await Output.WriteAsync(f_c1, 0, f_c1.Length).ConfigureAwait(false);
          }
          Array.Copy(f_c, f_p + num1, BlockBuffer, 0, f_q % 16);
          BufferedLength = f_q % 16;
        }
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
    }

    /// <summary>
    /// A single byte still goes through the block buffering in Write.
    /// </summary>
    public void WriteByte(int f_c)
    {
      byte[] numArray = new byte[1];
      numArray[0] = (byte) f_c;
      Write(numArray, 0, 1);
    }

    /// <summary>
    /// Calling this again after finishing only returns the sink and writes nothing more.
    /// </summary>
    public OutputSink FinishOutput()
    {
      if (!IsFinished)
        FinishEncryption();
      return Output;
    }

    public async Task<OutputSink> FinishOutputAsync()
    {
      if (!IsFinished)
        await FinishEncryptionAsync().ConfigureAwait(false);
      return Output;
    }

    /// <summary>
    /// CTR needs no padding: the whole buffer goes through the cipher, but only BufferedLength
    /// bytes are hashed and written, so stale bytes past that count never reach the output.
    /// </summary>
    private void FinishEncryption()
    {
      try
      {
        if (BufferedLength > 0)
        {
          CtrCipher.Encrypt(BlockBuffer);
          Hmac.TransformBlock(BlockBuffer, 0, BufferedLength, BlockBuffer, 0);
          Output.Write(BlockBuffer, 0, BufferedLength);
        }
        // A zero-length final block only completes the digest.
        Hmac.TransformFinalBlock(Constants.ajx, 0, 0);
        byte[] buffer = CryptoHelper.W(Hmac);
        // Only the first 10 bytes of the digest are written as the authentication code.
        Output.Write(buffer, 0, 10);
        BytesWritten += 10;
        IsFinished = true;
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
    }

    /// <summary>
    /// IsFinished is set only after both writes succeed, so a failure leaves the stream unfinished.
    /// </summary>
    private async Task FinishEncryptionAsync()
    {
      try
      {
        if (BufferedLength > 0)
        {
          CtrCipher.Encrypt(BlockBuffer);
          Hmac.TransformBlock(BlockBuffer, 0, BufferedLength, BlockBuffer, 0);
          await Output.WriteAsync(BlockBuffer, 0, BufferedLength).ConfigureAwait(false);
        }
        Hmac.TransformFinalBlock(Constants.ajx, 0, 0);
        byte[] awBytes = CryptoHelper.W(Hmac);
        await Output.WriteAsync(awBytes, 0, 10).ConfigureAwait(false);
        BytesWritten += 10;
        IsFinished = true;
      }
      catch (Exception ex)
      {
        throw new IOException(ArchiveException.k(ex));
      }
    }

    /// <summary>
    /// Unlike FinishOutput, calling Close on a finished stream throws instead of doing nothing.
    /// </summary>
    public void Close()
    {
      if (!IsFinished)
        FinishEncryption();
      else
        throw new IOException("Zip AES output was already finished.");
    }

    public async Task CloseAsync()
    {
      if (!IsFinished)
        await FinishEncryptionAsync().ConfigureAwait(false);
      else
        throw new IOException("Zip AES output was already finished.");
    }

    /// <summary>
    /// Only the wrapped sink is flushed; a partial block stays buffered until finishing.
    /// </summary>
    public void Flush()
    {
      Output.Flush();
    }

    /// <summary>
    /// Entry naming and truncation always throw on this stream.
    /// </summary>
    public void SetEntryName(string f_c)
    {
      throw new IOException("Not supported.");
    }

    public bool TrySetEntry(string f_c)
    {
      throw new IOException("Not supported.");
    }

    public void Truncate()
    {
      throw new IOException("Not supported.");
    }

    public bool CanSeek()
    {
      return false;
    }
  }
}

/*
 * Holds a zip entry record and maps AES strength codes to key and salt lengths. It also produces a
 * counter-mode keystream: a 16-byte counter is encrypted in ECB mode and the result is XORed over
 * the data in place.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ipw240p
{
  #region ZipEntryEx
  internal sealed class ZipEntryEx : huf
  {
    public String T = "";
    public int l = 0;
    public String d = "";
    public String o = "";
  }
  #endregion ZipEntryEx
}

namespace ipw240p
{
  #region AESInformation
  internal sealed class AesInformation
  {
    private const int AES_ENCRYPTION_STRENGTH_128_BITS = 1;
    private const int AES_ENCRYPTION_STRENGTH_192_BITS = 2;
    private const int AES_ENCRYPTION_STRENGTH_256_BITS = 3;

    public int c() {
      return keyLength;
    }

    public int p() {
      return saltLength;
    }
    int keyLength = 0;
    int saltLength = 0;

    /// <summary>
    /// Codes 1, 2 and 3 give keys of 16, 24 and 32 bytes, and the salt is half the key: code 3
    /// gives a 32-byte key and a 16-byte salt. Any other code throws IOException.
    /// </summary>
    public AesInformation(int b)
    {
      if(b == AES_ENCRYPTION_STRENGTH_256_BITS) {
      	keyLength = 32;
      }
      else if(b == AES_ENCRYPTION_STRENGTH_192_BITS) {
      	keyLength = 24;
      }
      else if(b == AES_ENCRYPTION_STRENGTH_128_BITS) {
      	keyLength = 16;
      }
      else {
      	throw new IOException("Unknown level of AES encryption strength.");
      }

      saltLength = keyLength/2;
    }
  }
  #endregion AESInformation
}

namespace ipw240p
{
  #region CryptologistAES
  internal sealed class CryptologistAes
  {
    internal SymmetricAlgorithm c = null;
    internal ICryptoTransform pdh = null;
    internal byte[] pdk = new byte[16];         // One bloc of 16 bytes
    internal int pdm = 16;

    public CryptologistAes(byte[] b) {
      c = ou.r("aes");
      ou.D(c, CipherMode.ECB);
      pdh = c.CreateEncryptor(b, new byte[pdm]);  // Null IV because we use the ECB mode of operation.

      for (int i=1; i<pdk.Length; i++)
        pdk[i] = 0;
      // The counter starts at 1 in little-endian order.
      pdk[0] = 1;
    }

    public int r() {
      return pdm;
    }

    private void IncrementCounter() {
      // Increment the encryption counter (little endian)
      for (int i=0; i<pdk.Length; i++) {
        // Adds one with carry: a byte that wraps to 0 carries into the next, so {0xFF,0x00,...}
        // becomes {0x00,0x01,...}. If all 16 bytes wrap, the counter returns to zero.
        pdk[i] = unchecked((byte)((pdk[i]+1) & 0xFF));
        if (pdk[i] != 0)
          break;
      }

    }

    /// <summary>
    /// Encrypts the current counter into a new block, then advances the counter, so consecutive
    /// calls give distinct keystream blocks.
    /// </summary>
    public byte[] y() {
      byte[] result = new byte[pdk.Length];

      pdh.TransformBlock(pdk, 0, 16, result, 0);
      IncrementCounter();

      return result;
    }

    public void l(byte[] b) {
      l(b, 0, b.Length); 
    }

    /// <summary>
    /// Length e must be a multiple of 16. That check runs before the try, so its message is kept,
    /// while any failure inside the loop becomes a generic IOException. Calls share one counter, so
    /// data must be passed through in order.
    /// </summary>
    public void l(byte[] b, int d, int e) {
      if (e % pdm != 0)
        throw new IOException("EncryptData: Block size mismatch.");

      try {
        while (e > 0) {
          byte[] c = this.y();
          // XOR with data and write in one step...
          for (int i=0; i<c.Length; i++)
            b[d+i] ^= c[i];
          d += pdm;
          e -= pdm;
        }
      }
      catch (Exception) {
        throw new IOException("EncryptData: Unable to encrypt data.");
      }
    }
  }
  #endregion CryptologistAES
}

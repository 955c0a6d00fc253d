/*
 * Implements the cipher and HMAC operations of CryptoProviderBase with SymmetricAlgorithm objects
 * built by AlgorithmFactory. DES and 3DES run in CBC mode through TransformCbc, which takes both
 * the key and the IV from one private key buffer combined with a salt. AES runs in CFB mode with
 * 128-bit feedback. It uses CngAesCfb when the configured provider is a FipsAlgorithmProvider and
 * TransformCfb otherwise. Failures come back as EngineException.
 */
using System;
using System.Security.Cryptography;

namespace Records
{
  internal sealed class CryptoProvider : CryptoProviderBase
  {
    internal CryptoProvider()
    {
    }

    internal override byte[] ComputeHmac(byte[] data)
    {
      string algorithmName = "";
      // AuthProtocol 1 to 4 selects MD5, SHA-1, SHA-256 or SHA-512; any other value leaves the
      // name empty.
      if (this.AuthProtocol == 1)
        algorithmName = "HMACMD5";
      else if (this.AuthProtocol == 2)
        algorithmName = "HMACSHA1";
      else if (this.AuthProtocol == 3)
        algorithmName = "HMACSHA256";
      else if (this.AuthProtocol == 4)
        algorithmName = "HMACSHA512";
      return HmacComputer.Compute(algorithmName, this.GetAuthKey(), data);
    }

    internal override byte[] EncryptDesCbc(byte[] data, byte[] salt, byte[] privKey)
    {
      SymmetricAlgorithm des = AlgorithmFactory.Create("des");
      // No padding is set here because TransformCbc always sets PaddingMode.None itself.
      des.Mode = CipherMode.CBC;
      return this.TransformCbc(des, data, salt, privKey, true, 8, 8);
    }

    internal override byte[] DecryptDesCbc(byte[] data, byte[] salt, byte[] privKey)
    {
      SymmetricAlgorithm des = AlgorithmFactory.Create("des");
      des.Mode = CipherMode.CBC;
      des.Padding = PaddingMode.None;
      return this.TransformCbc(des, data, salt, privKey, false, 8, 8);
    }

    internal override byte[] EncryptAesCfb(byte[] data, byte[] iv, byte[] key, int keyBits)
    {
      if (CryptoConfiguration.GetProvider() is FipsAlgorithmProvider)
      {
        try
        {
          // keyBits counts bits and the native call wants bytes, so 256 becomes 32.
          return CngAesCfb.ProcessAesCfb(key, keyBits / 8, iv, 128, data, true);
        }
        catch (Exception ex)
        {
          // Any failure on the FIPS path is reported with error code 0, with the original message
          // appended.
          throw new EngineException(0, "Windows 8 or later is required when using FIPS-compliant AES-CFB: " + ex.Message);
        }
      }

      SymmetricAlgorithm aes = AlgorithmFactory.Create("aes");
      aes.Mode = CipherMode.CFB;
      aes.Padding = PaddingMode.None;
      // A 128-bit feedback size makes each CFB step cover one whole 16-byte AES block, the same
      // size the FIPS path passes.
      aes.FeedbackSize = 128;
      return TransformCfb(aes, data, iv, key, true, keyBits / 8, 16);
    }

    internal override byte[] DecryptAesCfb(byte[] data, byte[] iv, byte[] key, int keyBits)
    {
      if (CryptoConfiguration.GetProvider() is FipsAlgorithmProvider)
      {
        try
        {
          return CngAesCfb.ProcessAesCfb(key, keyBits / 8, iv, 128, data, false);
        }
        catch (Exception ex)
        {
          throw new EngineException(0, "Windows 8 or later is required when using FIPS-compliant AES-CFB: " + ex.Message);
        }
      }

      SymmetricAlgorithm aes = AlgorithmFactory.Create("aes");
      aes.Mode = CipherMode.CFB;
      aes.Padding = PaddingMode.None;
      aes.FeedbackSize = 128;
      return TransformCfb(aes, data, iv, key, false, keyBits / 8, 16);
    }

    internal override byte[] EncryptTripleDesCbc(byte[] data, byte[] salt, byte[] privKey)
    {
      SymmetricAlgorithm tripleDes = AlgorithmFactory.Create("3des");
      tripleDes.Mode = CipherMode.CBC;
      tripleDes.Padding = PaddingMode.None;
      // The key is the first 24 bytes of privKey and the IV comes from the 8 bytes after it, so
      // privKey needs at least 32 bytes.
      return this.TransformCbc(tripleDes, data, salt, privKey, true, 24, 8);
    }

    internal override byte[] DecryptTripleDesCbc(byte[] data, byte[] salt, byte[] privKey)
    {
      SymmetricAlgorithm tripleDes = AlgorithmFactory.Create("3des");
      tripleDes.Mode = CipherMode.CBC;
      tripleDes.Padding = PaddingMode.None;
      return this.TransformCbc(tripleDes, data, salt, privKey, false, 24, 8);
    }

    private byte[] TransformCbc(SymmetricAlgorithm algorithm, byte[] data, byte[] salt, byte[] privKey, bool encrypt, int keyLength, int blockSize)
    {
      try
      {
        algorithm.Padding = PaddingMode.None;
        byte[] key = new byte[keyLength];
        // privKey must hold keyLength + blockSize bytes. The first keyLength bytes are the key,
        // and the next blockSize bytes, XORed with salt, form the IV. For DES that means bytes 0-7
        // are the key and bytes 8-15 feed the IV, which needs at least 16 bytes of privKey and 8
        // bytes of salt.
        Array.Copy(privKey, 0, key, 0, key.Length);
        byte[] iv = new byte[blockSize];
        for (int i = 0; i < iv.Length; i++)
        {
          iv[i] = (byte)(privKey[keyLength + i] ^ salt[i]);
        }

        ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(key, iv) : algorithm.CreateDecryptor(key, iv);
        // Data is zero-padded up to the transform's block size, so 13 bytes of DES input become
        // 16. The output is 16 bytes too, since nothing is trimmed afterwards.
        int remainder = data.Length % transform.InputBlockSize;
        if (remainder > 0)
        {
          byte[] original = ByteArrayHelper.Copy(data);
          data = new byte[data.Length + transform.InputBlockSize - remainder];
          Array.Copy(original, 0, data, 0, original.Length);
        }

        return transform.TransformFinalBlock(data, 0, data.Length);
      }
      catch (Exception ex)
      {
        // Any error from key setup or the transform, including a privKey or salt that is too
        // short, is wrapped in EngineException.
        throw new EngineException(ex);
      }
    }

    private byte[] TransformCfb(SymmetricAlgorithm algorithm, byte[] data, byte[] iv, byte[] key, bool encrypt, int keyLength, int blockSize)
    {
      try
      {
        algorithm.Padding = PaddingMode.None;
        byte[] keyBytes = new byte[keyLength];
        // Only the first keyLength bytes of key are used. The IV array is always blockSize long,
        // so a shorter iv leaves zero bytes at its end and a longer one makes Array.Copy throw.
        Array.Copy(key, 0, keyBytes, 0, keyBytes.Length);
        byte[] ivBytes = new byte[blockSize];
        Array.Copy(iv, 0, ivBytes, 0, iv.Length);
        ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(keyBytes, ivBytes) : algorithm.CreateDecryptor(keyBytes, ivBytes);
        // Unlike TransformCbc, this method does not pad the data to a block multiple before the
        // transform.
        return transform.TransformFinalBlock(data, 0, data.Length);
      }
      catch (Exception ex)
      {
        throw new EngineException(ex);
      }
    }
  }
}

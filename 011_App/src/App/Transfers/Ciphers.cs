using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.Transfers
{
  /// <summary>
  /// A block cipher of the EncryptionAlgorithm setting over System.Security.Cryptography. The
  /// algorithms that library lacks (Blowfish, CAST, IDEA, RC4, TEA, Twofish, ChaCha, XSalsa20)
  /// report error 2801.
  /// </summary>
  abstract class SymmetricCipher
  {
    private SymmetricAlgorithm algorithm;

    protected SymmetricCipher(String name, SymmetricAlgorithm algorithm, byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
    {
      if (algorithm == null)
        throw new LibraryException(2801, name + " is not available in System.Security.Cryptography.");
      this.algorithm = algorithm;
      algorithm.Mode = mode;
      algorithm.Padding = padding;
      algorithm.Key = key;
      algorithm.IV = iv;
    }

    public ICryptoTransform CreateEncryptor() { return algorithm.CreateEncryptor(); }
    public ICryptoTransform CreateDecryptor() { return algorithm.CreateDecryptor(); }

    /// <summary>The cipher of an EncryptionAlgorithm value (0 to 12).</summary>
    public static SymmetricCipher For(int algorithm, byte[] key, byte[] iv)
    {
      CipherMode cbc = CipherMode.CBC;
      PaddingMode pkcs7 = PaddingMode.PKCS7;
      switch (algorithm)
      {
        case 0: return new Cipher128(key, iv, cbc, pkcs7, 128);
        case 1: return new Cipher64A(key, iv, cbc, pkcs7, 64);
        case 2: return new Cipher64B(key, iv, cbc, pkcs7, 64);
        case 3: return new Cipher64C(key, iv, cbc, pkcs7, 64);
        case 4: return new Cipher64D(key, iv, cbc, pkcs7, 64);
        case 5: return new Cipher64E(key, iv, cbc, pkcs7, 64);
        case 6: return new CipherNoKeyLength(key, iv, cbc, pkcs7);
        case 7: return new Cipher64F(key, iv, cbc, pkcs7, 64);
        case 8: return new Cipher64G(key, iv, cbc, pkcs7, 64);
        case 9: return new Cipher128B(key, iv, cbc, pkcs7, 128);
        case 10: return new CipherWithTable(key, iv, cbc, pkcs7, CipherConstants.RijndaelBlockBits, 128);
        case 11: return new CipherLongKey(key, iv, cbc, pkcs7, 0);
        case 12: return new CipherRounds(key, iv, cbc, pkcs7, 0, 20, 1);
        default: throw new LibraryException(2801, "Invalid encryption algorithm.");
      }
    }

    protected static SymmetricAlgorithm Sized(SymmetricAlgorithm algorithm, int blockBits)
    {
      algorithm.BlockSize = blockBits;
      return algorithm;
    }
  }

  static class CipherConstants
  {
    /// <summary>Rijndael block size in bits.</summary>
    public const int RijndaelBlockBits = 128;
  }

  /// <summary>AES.</summary>
  class Cipher128 : SymmetricCipher
  {
    public Cipher128(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("AES", Sized(Aes.Create(), blockBits), key, iv, mode, padding) { }
  }

  /// <summary>Blowfish.</summary>
  class Cipher64A : SymmetricCipher
  {
    public Cipher64A(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("Blowfish", null, key, iv, mode, padding) { }
  }

  /// <summary>CAST.</summary>
  class Cipher64B : SymmetricCipher
  {
    public Cipher64B(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("CAST", null, key, iv, mode, padding) { }
  }

  /// <summary>DES.</summary>
  class Cipher64C : SymmetricCipher
  {
    public Cipher64C(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("DES", Sized(DES.Create(), blockBits), key, iv, mode, padding) { }
  }

  /// <summary>IDEA.</summary>
  class Cipher64D : SymmetricCipher
  {
    public Cipher64D(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("IDEA", null, key, iv, mode, padding) { }
  }

  /// <summary>RC2.</summary>
  class Cipher64E : SymmetricCipher
  {
    public Cipher64E(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("RC2", Sized(RC2.Create(), blockBits), key, iv, mode, padding) { }
  }

  /// <summary>RC4.</summary>
  class CipherNoKeyLength : SymmetricCipher
  {
    public CipherNoKeyLength(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base("RC4", null, key, iv, mode, padding) { }
  }

  /// <summary>TEA.</summary>
  class Cipher64F : SymmetricCipher
  {
    public Cipher64F(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("TEA", null, key, iv, mode, padding) { }
  }

  /// <summary>Triple DES.</summary>
  class Cipher64G : SymmetricCipher
  {
    public Cipher64G(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("TripleDES", Sized(TripleDES.Create(), blockBits), key, iv, mode, padding) { }
  }

  /// <summary>Twofish.</summary>
  class Cipher128B : SymmetricCipher
  {
    public Cipher128B(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits) : base("Twofish", null, key, iv, mode, padding) { }
  }

  /// <summary>Rijndael.</summary>
  class CipherWithTable : SymmetricCipher
  {
    public CipherWithTable(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBits, int feedbackBits) : base("Rijndael", Feedback(Sized(Rijndael.Create(), blockBits), feedbackBits), key, iv, mode, padding) { }

    private static SymmetricAlgorithm Feedback(SymmetricAlgorithm algorithm, int feedbackBits)
    {
      algorithm.FeedbackSize = feedbackBits;
      return algorithm;
    }
  }

  /// <summary>ChaCha.</summary>
  class CipherLongKey : SymmetricCipher
  {
    public CipherLongKey(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter) : base("ChaCha", null, key, iv, mode, padding) { }
  }

  /// <summary>XSalsa20.</summary>
  class CipherRounds : SymmetricCipher
  {
    public CipherRounds(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, ulong counter, int rounds, int version) : base("XSalsa20", null, key, iv, mode, padding) { }
  }

  /// <summary>
  /// Key and IV from a password: each block is MD5 of the previous block and the password, hashed
  /// again count - 1 times (the OpenSSL BytesToKey scheme, without salt).
  /// </summary>
  class KeyDeriver
  {
    private byte[] password = new byte[0];

    public void SetPassword(String value) { password = Encoding.UTF8.GetBytes(value ?? ""); }

    public void DeriveKeyAndIv(int count, byte[] key, byte[] iv, bool salted)
    {
      MemoryStream material = new MemoryStream();
      byte[] block = new byte[0];
      using (MD5 md5 = MD5.Create())
        while (material.Length < key.Length + iv.Length)
        {
          byte[] input = new byte[block.Length + password.Length];
          block.CopyTo(input, 0);
          password.CopyTo(input, block.Length);
          block = md5.ComputeHash(input);
          for (int i = 1; i < count; i++)
            block = md5.ComputeHash(block);
          material.Write(block, 0, block.Length);
        }
      byte[] all = material.ToArray();
      Array.Copy(all, key, key.Length);
      Array.Copy(all, key.Length, iv, 0, iv.Length);
    }
  }

  /// <summary>
  /// Encrypts or decrypts a whole source (stream, data or file) with the chosen algorithm into a
  /// file or into memory (GetOutput()). The key and IV come from a password (SetPassword) or are
  /// given (SetKey, SetIv).
  /// </summary>
  class EncryptionWriter
  {
    // Key and block sizes in bits of the EncryptionAlgorithm values 0 to 12.
    private static readonly int[] KeyBits = { 256, 128, 128, 64, 128, 128, 128, 128, 192, 256, 256, 256, 256 };
    private static readonly int[] BlockBits = { 128, 64, 64, 64, 64, 64, 0, 64, 64, 128, 128, 96, 192 };

    private int algorithm;
    private bool overwrite, closeInput;
    private String outputFile = "", inputFile = "";
    private StreamAdapter inputStream;
    private byte[] inputData, key, iv, output;
    private String password;

    public EncryptionWriter(StreamAdapter stream, Object owner)
    {
      inputStream = stream;
    }

    public void SetAlgorithm(int value) { algorithm = value; }
    public int GetKeyBits() { return KeyBits[algorithm]; }
    public int GetBlockBits() { return BlockBits[algorithm]; }
    public int BitsToBytes(int bits) { return bits / 8; }
    public void SetOverwrite(bool value) { overwrite = value; }
    public void SetCloseInput(bool value) { closeInput = value; }
    public void SetOutputFile(String path) { outputFile = path ?? ""; }
    public void SetInputFile(String path) { inputFile = path ?? ""; }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetInputData(byte[] data) { inputData = data; }
    public void SetPassword(String value) { password = value; }
    public void SetIv(byte[] value) { iv = value; }
    public void SetKey(byte[] value) { key = value; }
    public byte[] GetOutput() { return output; }

    public void Encrypt() { Run(true); }
    public void Decrypt() { Run(false); }

    private void Run(bool encrypt)
    {
      if (password != null)
      {
        key = new byte[GetKeyBits() / 8];
        iv = new byte[BitsToBytes(GetBlockBits())];
        KeyDeriver deriver = new KeyDeriver();
        deriver.SetPassword(password);
        deriver.DeriveKeyAndIv(10, key, iv, false);
      }
      SymmetricCipher cipher = SymmetricCipher.For(algorithm, key, iv);
      if (outputFile.Length > 0 && File.Exists(outputFile) && !overwrite)
        throw new LibraryException(608, "File \"" + outputFile + "\" exists and Overwrite is set to False.");
      Stream source = null;
      Stream target = null;
      try {
        if (inputStream != null)
          source = inputStream.BaseStream;
        else if (inputData != null)
          source = new MemoryStream(inputData, false);
        else
          source = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        target = outputFile.Length > 0 ? (Stream) new FileStream(outputFile, FileMode.Create, FileAccess.Write) : new MemoryStream();
        using (CryptoStream crypto = new CryptoStream(target, encrypt ? cipher.CreateEncryptor() : cipher.CreateDecryptor(), CryptoStreamMode.Write))
        {
          source.CopyTo(crypto);
          crypto.FlushFinalBlock();
          if (target is MemoryStream)
            output = ((MemoryStream) target).ToArray();
        }
      }
      catch (IOException e) {
        throw new LibraryException(611, LibraryException.MessageOf(e));
      }
      catch (CryptographicException e) {
        throw new LibraryException(2801, (encrypt ? "Error during encryption: " : "Error during decryption: ") + e.Message);
      }
      finally {
        if (source != null && (inputStream == null || closeInput))
          source.Close();
        if (target != null)
          target.Close();
      }
    }
  }

  /// <summary>
  /// Turns text into bytes: SetFormat(8) selects hex. Convert() converts and throws when the input
  /// is not hex; GetOutput() is then the input unchanged.
  /// </summary>
  class CompressedWriter
  {
    private bool encode;
    private int format;
    private byte[] input = new byte[0], output;

    public CompressedWriter(StreamAdapter stream, Object owner)
    {
    }

    public void SetEncode(bool value) { encode = value; }
    public void SetInput(byte[] data) { input = data ?? new byte[0]; output = null; }
    public void SetFormat(int value) { format = value; }

    public void Convert()
    {
      if (format != 8)
        throw new LibraryException(202, "Unsupported format: " + format);
      if (encode)
      {
        StringBuilder hex = new StringBuilder();
        foreach (byte b in input)
          hex.Append(b.ToString("X2"));
        output = Encoding.ASCII.GetBytes(hex.ToString());
        return;
      }
      if (input.Length % 2 != 0)
        throw new LibraryException(202, "Odd number of hex digits.");
      byte[] data = new byte[input.Length / 2];
      for (int i = 0; i < data.Length; i++)
      {
        int high = Digit(input[2 * i]), low = Digit(input[2 * i + 1]);
        if (high < 0 || low < 0)
          throw new LibraryException(202, "Invalid hex digit.");
        data[i] = (byte) (high * 16 + low);
      }
      output = data;
    }

    public byte[] GetOutput() { return output ?? input; }

    private static int Digit(byte c)
    {
      return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
    }
  }

  /// <summary>Decrypts what is written to it into the target stream.</summary>
  class DecryptingStream : StreamAdapter
  {
    private StreamAdapter target;
    private CryptoStream crypto;

    public DecryptingStream(StreamAdapter target, SymmetricCipher cipher) : base(target.BaseStream)
    {
      this.target = target;
      crypto = new CryptoStream(target.BaseStream, cipher.CreateDecryptor(), CryptoStreamMode.Write, true);
    }

    public override void Write(byte[] buffer, int offset, int count) { crypto.Write(buffer, offset, count); }

    /// <summary>Writes the last block; the target stays open.</summary>
    public override void Flush()
    {
      if (!crypto.HasFlushedFinalBlock)
        crypto.FlushFinalBlock();
      target.Flush();
    }

    public override void Close()
    {
      Flush();
      target.Close();
    }
  }
}

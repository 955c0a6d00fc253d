using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XmlEncryption {
  /// <summary>
  /// The engine the AESFile component creates (written from its callers; the flow, padding, trailer and error codes
  /// follow the other generation's FileEncryptor). Data is written as an EncryptionHeader followed by the body in
  /// 16-byte blocks: the last partial block is filled up with random bytes, and format version 1 appends a random
  /// trailer of 16 minus the padding count, so a version 1 body is always longer than the plain data.
  /// </summary>
  internal sealed class EncryptionEngine : CharsetProvider {
    private readonly IAuditEvents events;
    private string buildNumber = "0";
    private byte[] salt = new byte[0], globalSalt = new byte[0], inputMessage = new byte[0], outputMessage = new byte[0];
    private string password = "", inputFile = "", outputFile = "";
    private int version = 1, logLevel = 1;
    private bool overwrite, writeToProgressEvent, closeInputStream = true, closeOutputStream = true;
    private StreamAdapter inputStream, outputStream;
    private long inputLength, bytesProcessed;

    public EncryptionEngine(object owner, object syncRoot) : base(syncRoot) { events = owner as IAuditEvents; }

    public new void SetBuildNumber(string value) { base.SetBuildNumber(value); buildNumber = value; }
    public byte[] GetSalt() { return salt; }
    public void SetSalt(byte[] value) { salt = value ?? new byte[0]; }
    public byte[] GetGlobalSalt() { return globalSalt; }
    public void SetGlobalSalt(byte[] value) { globalSalt = value ?? new byte[0]; }
    public byte[] GetInputMessage() { return inputMessage; }
    public void SetInputMessage(byte[] value) { inputMessage = value ?? new byte[0]; }
    public byte[] GetOutputMessage() { return outputMessage; }
    public string GetInputFile() { return inputFile; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public string GetOutputFile() { return outputFile; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public bool GetOverwrite() { return overwrite; }
    public void SetOverwrite(bool value) { overwrite = value; }
    public string GetPassword() { return password; }
    public void SetPassword(string value) { password = value ?? ""; }
    public int GetVersion() { return version; }
    public void SetVersion(int value) {
      // Only formats 0 and 1 exist. They differ in whether the random trailer is written.
      if (value != 0 && value != 1) throw new EngineException(101, "Invalid version. Only version 0 and 1 are supported.");
      version = value;
    }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetOutputStream(StreamAdapter stream) { outputStream = stream; }
    /// <summary>An error raised inside an event handler.</summary>
    public void ReportError(EngineException error) { SetHandlerError(error); }

    protected internal override string GetOrSetSetting(ConfigReader setting) {
      if (setting.S("BuildNumber") && setting.b()) return buildNumber;
      if (setting.S("CloseInputStreamAfterProcessing")) { if (setting.b()) return closeInputStream.ToString(); closeInputStream = setting.l(); }
      else if (setting.S("CloseOutputStreamAfterProcessing")) { if (setting.b()) return closeOutputStream.ToString(); closeOutputStream = setting.l(); }
      else if (setting.S("LogLevel")) { if (setting.b()) return logLevel.ToString(); logLevel = setting.n(); }
      else if (setting.S("WriteToProgressEvent")) { if (setting.b()) return writeToProgressEvent.ToString(); writeToProgressEvent = setting.l(); }
      else return base.GetOrSetSetting(setting);
      return "";
    }

    public void Reset() {
      version = 1;
      salt = new byte[0]; globalSalt = new byte[0]; password = "";
      inputFile = ""; outputFile = ""; inputMessage = new byte[0]; outputMessage = new byte[0];
      inputStream = outputStream = null;
      inputLength = bytesProcessed = 0;
      overwrite = false;
    }

    public void Encrypt() {
      // Empty salts are replaced with 16 random bytes; salts given by the caller must be 16 bytes.
      if (globalSalt.Length == 0) globalSalt = CipherEngine2.dQ(16);
      if (globalSalt.Length != 16) throw new EngineException(105, "An invalid global salt was specified.");
      if (salt.Length == 0) salt = CipherEngine2.dQ(16);
      if (salt.Length != 16) throw new EngineException(105, "An invalid salt was specified.");
      if (password.Length == 0) throw new EngineException(116, "No password specified.");
      Log(1, "Encrypting data.");
      bool ownsInput, ownsOutput;
      OpenStreams(out ownsInput, out ownsOutput);
      try {
        if (inputLength == 0) { Log(1, "Empty input data, skip the encryption."); return; }
        int mod = (int)(inputLength % EncryptionHeader.BlockSize);
        int padding = mod == 0 ? 0 : EncryptionHeader.BlockSize - mod;
        EncryptionHeader header = EncryptionHeader.Create(version, int.Parse(buildNumber), globalSalt, salt, padding, password);
        outputStream.sy(header.ToBytes());
        Log(3, "Header generated.");
        long processed = 0;
        byte[] buffer = new byte[262144];
        int read;
        while (processed < inputLength && (read = ReadFull(buffer)) > 0) {
          // Only the last read may end inside a block: it is filled with random bytes.
          int length = read % EncryptionHeader.BlockSize == 0 ? read : read + EncryptionHeader.BlockSize - read % EncryptionHeader.BlockSize;
          byte[] block = new byte[length];
          Array.Copy(buffer, block, read);
          if (length > read) { Array.Copy(CipherEngine2.dQ(length - read), 0, block, read, length - read); Log(3, "Padding Appended."); }
          header.Transform(block, processed);
          outputStream.sy(block);
          OnDataProcessed(block, read);
          processed += read;
        }
        if (version > 0) { outputStream.sy(CipherEngine2.dQ(EncryptionHeader.BlockSize - padding)); Log(3, "Extra data Appended."); }
        Log(1, "Finished encrypting data.");
      }
      catch (EngineException) { throw; }
      catch (Exception ex) { throw new EngineException(ex, EngineException.Y(ex), ex.Message); }
      finally { CloseStreams(ownsInput, ownsOutput); }
    }

    public void Decrypt() {
      if (password.Length == 0) throw new EngineException(116, "No password specified.");
      Log(1, "Decrypting data.");
      bool ownsInput, ownsOutput;
      OpenStreams(out ownsInput, out ownsOutput);
      try {
        if (inputLength == 0) { Log(1, "Empty input data, skip the decryption."); return; }
        byte[] headerBytes = new byte[EncryptionHeader.Size];
        if (inputLength < EncryptionHeader.Size || ReadFull(headerBytes) != EncryptionHeader.Size)
          throw new EngineException(112, "The data is not encrypted: Data length is too short.");
        OnDataProcessed(null, EncryptionHeader.Size);
        EncryptionHeader header = EncryptionHeader.Parse(headerBytes, password);
        version = header.Version; buildNumber = header.BuildNumber.ToString(); globalSalt = header.GlobalSalt; salt = header.Salt;
        Log(3, "Header parsed.");
        // Version 1 ends with padding plus trailer, together one block; version 0 only with the padding.
        long dataLength = inputLength - EncryptionHeader.Size - (version > 0 ? EncryptionHeader.BlockSize : header.Padding);
        long processed = 0;
        byte[] buffer = new byte[262144];
        int read;
        while (processed < dataLength && (read = ReadFull(buffer)) > 0) {
          int length = read - read % EncryptionHeader.BlockSize;
          if (length == 0) throw new EngineException(112, "Error reading data.");
          byte[] block = new byte[length];
          Array.Copy(buffer, block, length);
          header.Transform(block, processed);
          int keep = (int)Math.Min(length, dataLength - processed);
          outputStream.Bz(block, 0, keep);
          OnDataProcessed(ByteArrayHelper.p(block, 0, keep), length);
          processed += length;
        }
        Log(1, "Finished decrypting data.");
      }
      catch (EngineException ex) {
        if (ex.Code == 2001) throw new EngineException(ex, 115, "Invalid Password.");
        throw;
      }
      catch (Exception ex) { throw new EngineException(ex, EngineException.Y(ex), ex.Message); }
      finally { CloseStreams(ownsInput, ownsOutput); }
    }

    /// <summary>
    /// Rewrites only the header in place, its file key wrapped again under the new password; the body is
    /// untouched and the file's modification time is put back. Any failure is reported with code 105.
    /// </summary>
    public void ChangePassword(string path, string oldPassword, string newPassword) {
      if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword)) throw new EngineException(116, "No password specified.");
      Log(1, "Changing the password of the file: " + path);
      try {
        FileInfo file = new FileInfo(path);
        DateTime lastModified = file.LastWriteTimeUtc;
        if (file.Length == 0) return;
        using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite)) {
          byte[] headerBytes = new byte[EncryptionHeader.Size];
          if (stream.Length < EncryptionHeader.Size || stream.Read(headerBytes, 0, headerBytes.Length) != headerBytes.Length)
            throw new EngineException(202, "Input file is invalid");
          EncryptionHeader header = EncryptionHeader.Parse(headerBytes, oldPassword);
          header.WrapKey(newPassword);
          stream.Position = 0;
          stream.Write(header.ToBytes(), 0, EncryptionHeader.Size);
        }
        file.LastWriteTimeUtc = lastModified;
      }
      catch (Exception ex) { throw new EngineException(ex, 105, ex.Message); }
    }

    /// <summary>
    /// Opens the input and output: a stream given by the caller (closed afterwards when the Close...AfterProcessing
    /// setting says so), else InputFile/OutputFile, else InputMessage/OutputMessage. The length of the input must
    /// be known for the padding.
    /// </summary>
    private void OpenStreams(out bool ownsInput, out bool ownsOutput) {
      inputLength = bytesProcessed = 0;
      if (outputStream == null && outputFile.Length > 0 && !overwrite && File.Exists(outputFile))
        throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
      ownsInput = inputStream == null || closeInputStream;
      if (inputStream == null) {
        try { inputStream = inputFile.Length > 0 ? (StreamAdapter)new FileReadStream(inputFile) : new MemoryReadStream(inputMessage); }
        catch (IOException ex) { throw new EngineException(ex, 305, "An I/O exception occurred: " + ex.Message); }
      }
      try { inputLength = inputStream.Og(); }
      catch (Exception ex) { throw new EngineException(ex, 112, "Cannot read the length of the data from the inputStream."); }
      ownsOutput = outputStream == null || closeOutputStream;
      if (outputStream == null) {
        outputMessage = new byte[0];
        try { outputStream = outputFile.Length > 0 ? (StreamAdapter)new FileWriteStream(outputFile) : new MemoryWriteStream(); }
        catch (IOException ex) { CloseStreams(ownsInput, false); throw new EngineException(ex, 306, "An I/O exception occurred: " + ex.Message); }
      }
    }

    private void CloseStreams(bool ownsInput, bool ownsOutput) {
      try {
        if (ownsInput && inputStream != null) inputStream.OF();
        if (ownsOutput && outputStream != null) {
          outputStream.OF();
          MemoryWriteStream memory = outputStream as MemoryWriteStream;
          if (memory != null) outputMessage = memory.a();
        }
      }
      catch (IOException) { throw new EngineException(304, "Error writing data."); }
      finally { inputStream = outputStream = null; }
    }

    /// <summary>Reads until the buffer is full or the input ends.</summary>
    private int ReadFull(byte[] buffer) {
      int total = 0, n;
      while (total < buffer.Length && (n = inputStream.Read(buffer, total, buffer.Length - total)) > 0) total += n;
      return total;
    }

    private void Log(int level, string message) {
      if (logLevel >= level && events != null) events.FireLog(level, message, "INFO");
    }

    /// <summary>Progress of the bytes processed; the data goes with it only when WriteToProgressEvent is set.</summary>
    private void OnDataProcessed(byte[] data, long length) {
      if (length <= 0) return;
      bytesProcessed += length;
      int percent = inputLength > 0 ? (int)Math.Min(100, bytesProcessed * 100 / inputLength) : -1;
      if (events != null) events.FireProgress(writeToProgressEvent ? data : null, outputFile, bytesProcessed, percent);
    }

    public override void FireError(int code, string description) { if (events != null) events.FireError(code, description); }
  }

  /// <summary>
  /// The AESF file header (88 bytes; the project's own format, all numbers big-endian):
  /// <code>
  ///  0  4  magic "AESF"
  ///  4  1  format version (0 or 1)
  ///  5  1  padding count: random bytes that fill the last block (0-15)
  ///  6  2  reserved, zero
  ///  8  4  build number of the writer
  /// 12  4  PBKDF2 iteration count
  /// 16 16  global salt
  /// 32 16  salt
  /// 48 40  file key (32 random bytes) wrapped with AES key wrap (RFC 3394) under the password key
  /// </code>
  /// The password key is PBKDF2-HMAC-SHA256 of the UTF-8 password over global salt then salt, 32 bytes. The body is
  /// AES-256 in counter mode under the file key, its first counter block the salt. A wrong password fails the key
  /// wrap's integrity check (code 2001).
  /// </summary>
  internal sealed class EncryptionHeader {
    public const int Size = 88, BlockSize = 16, Iterations = 10000;
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("AESF");
    public int Version, BuildNumber, Padding, IterationCount;
    public byte[] GlobalSalt, Salt, WrappedKey;
    private byte[] fileKey;

    public static EncryptionHeader Create(int version, int buildNumber, byte[] globalSalt, byte[] salt, int padding, string password) {
      EncryptionHeader header = new EncryptionHeader { Version = version, BuildNumber = buildNumber, GlobalSalt = globalSalt, Salt = salt, Padding = padding, IterationCount = Iterations, fileKey = CipherEngine2.dQ(32) };
      header.WrapKey(password);
      return header;
    }

    /// <summary>Reads a header and unwraps its file key with the password.</summary>
    public static EncryptionHeader Parse(byte[] data, string password) {
      for (int i = 0; i < Magic.Length; i++)
        if (data[i] != Magic[i]) throw new EngineException(112, "The data is not encrypted: the AESF header is missing.");
      EncryptionHeader header = new EncryptionHeader { Version = data[4], Padding = data[5], BuildNumber = ReadInt(data, 8), IterationCount = ReadInt(data, 12),
        GlobalSalt = ByteArrayHelper.p(data, 16, 16), Salt = ByteArrayHelper.p(data, 32, 16), WrappedKey = ByteArrayHelper.p(data, 48, 40) };
      if (header.Version > 1 || header.Padding >= BlockSize || header.IterationCount <= 0) throw new EngineException(112, "The data is not encrypted: invalid AESF header.");
      try { header.fileKey = ProcessingEngine.AesKeyWrap(header.PasswordKey(password), header.WrappedKey, false); }
      catch (EngineException ex) { throw new EngineException(ex, 2001, "Invalid Password."); }
      return header;
    }

    /// <summary>Wraps the file key under the given password.</summary>
    public void WrapKey(string password) { WrappedKey = ProcessingEngine.AesKeyWrap(PasswordKey(password), fileKey, true); }

    public byte[] ToBytes() {
      byte[] data = new byte[Size];
      Magic.CopyTo(data, 0);
      data[4] = (byte)Version; data[5] = (byte)Padding;
      WriteInt(data, 8, BuildNumber); WriteInt(data, 12, IterationCount);
      GlobalSalt.CopyTo(data, 16); Salt.CopyTo(data, 32); WrappedKey.CopyTo(data, 48);
      return data;
    }

    /// <summary>Encrypts or decrypts whole blocks in place; offset is their position in the body (a multiple of 16).</summary>
    public void Transform(byte[] blocks, long offset) {
      using (Aes aes = Aes.Create()) {
        aes.Mode = CipherMode.ECB; aes.Padding = PaddingMode.None; aes.Key = fileKey;
        using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
          byte[] counter = new byte[BlockSize], stream = new byte[BlockSize];
          for (int i = 0; i < blocks.Length; i += BlockSize) {
            // Counter block: the salt read as a 128-bit number plus the block index.
            Array.Copy(Salt, counter, BlockSize);
            long index = offset / BlockSize + i / BlockSize;
            int carry = 0;
            for (int b = BlockSize - 1; b >= 0; b--) {
              int sum = counter[b] + (int)(index & 0xFF) + carry;
              counter[b] = (byte)sum; carry = sum >> 8; index >>= 8;
            }
            encryptor.TransformBlock(counter, 0, BlockSize, stream, 0);
            for (int b = 0; b < BlockSize; b++) blocks[i + b] ^= stream[b];
          }
        }
      }
    }

    private byte[] PasswordKey(string password) {
      byte[] combined = new byte[GlobalSalt.Length + Salt.Length];
      GlobalSalt.CopyTo(combined, 0); Salt.CopyTo(combined, GlobalSalt.Length);
      var generator = new Org.BouncyCastle.Crypto.Generators.Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
      generator.Init(Encoding.UTF8.GetBytes(password), combined, IterationCount);
      return ((Org.BouncyCastle.Crypto.Parameters.KeyParameter)generator.GenerateDerivedMacParameters(256)).GetKey();
    }

    private static int ReadInt(byte[] data, int offset) { return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]; }
    private static void WriteInt(byte[] data, int offset, int value) { for (int i = 0; i < 4; i++) data[offset + i] = (byte)(value >> (24 - 8 * i)); }
  }
}

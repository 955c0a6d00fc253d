using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Archiving {
  /// <summary>The three keys of traditional zip encryption.</summary>
  internal sealed class ZipCryptoKeys {
    private uint k0 = 305419896, k1 = 591751049, k2 = 878082192;

    public ZipCryptoKeys(byte[] password) {
      foreach (byte b in password) Update(b);
    }

    private void Update(byte b) {
      k0 = Crc32Hasher.Update(k0, b);
      k1 = (k1 + (k0 & 0xff)) * 134775813 + 1;
      k2 = Crc32Hasher.Update(k2, (byte) (k1 >> 24));
    }

    private byte Next() {
      uint t = (k2 | 2) & 0xffff;
      return (byte) ((t * (t ^ 1)) >> 8);
    }

    public byte Encrypt(byte plain) {
      byte c = (byte) (plain ^ Next());
      Update(plain);
      return c;
    }

    public byte Decrypt(byte cipher) {
      byte p = (byte) (cipher ^ Next());
      Update(p);
      return p;
    }
  }

  /// <summary>WinZip AES keys: salt, encryption and authentication keys, password verifier.</summary>
  internal sealed class WinZipAesKeys {
    public byte[] Salt, Key, MacKey, Verifier;
    private byte[] password;
    private int strength;

    public static int SaltLength(int strength) { return 4 + 4 * strength; }

    /// <summary>PBKDF2-HMAC-SHA1, 1000 rounds; a salt of the wrong length is replaced by a random one.</summary>
    public static WinZipAesKeys Derive(byte[] password, int strength, byte[] salt) {
      int saltLength = SaltLength(strength), keyLength = 8 + 8 * strength;
      if (salt == null || salt.Length != saltLength) {
        salt = new byte[saltLength];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
      }
      byte[] derived;
      using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 1000)) derived = kdf.GetBytes(2 * keyLength + 2);
      return new WinZipAesKeys {
        Salt = salt, password = password, strength = strength,
        Key = ArchiveHelpers.M(derived, 0, keyLength),
        MacKey = ArchiveHelpers.M(derived, keyLength, keyLength),
        Verifier = ArchiveHelpers.M(derived, 2 * keyLength, 2)
      };
    }

    public bool Matches(byte[] otherPassword, int otherStrength) {
      return strength == otherStrength && ArchiveHelpers.q(password) == ArchiveHelpers.q(otherPassword);
    }
  }

  /// <summary>AES in the counter mode of WinZip: a little-endian counter from 1.</summary>
  internal sealed class AesCounterMode {
    private readonly ICryptoTransform block;
    private readonly byte[] counter = new byte[16], stream = new byte[16];
    private int used = 16;

    public AesCounterMode(byte[] key) {
      Aes aes = Aes.Create();
      aes.Mode = CipherMode.ECB;
      aes.Padding = PaddingMode.None;
      block = aes.CreateEncryptor(key, null);
    }

    public void Transform(byte[] data, int offset, int count) {
      for (int i = 0; i < count; i++) {
        if (used == 16) {
          for (int j = 0; j < 16 && ++counter[j] == 0; j++) {}
          block.TransformBlock(counter, 0, 16, stream, 0);
          used = 0;
        }
        data[offset + i] ^= stream[used++];
      }
    }
  }

  /// <summary>Writer side: encrypts an entry's data on its way to the archive.</summary>
  internal sealed class ZipEncryptStream : Stream {
    private readonly Stream inner;
    private ZipCryptoKeys traditional;
    private AesCounterMode counter;
    private HMACSHA1 mac;

    private ZipEncryptStream(Stream inner) { this.inner = inner; }

    /// <summary>Traditional encryption: 12 random header bytes, the last one the check byte.</summary>
    public static ZipEncryptStream Traditional(Stream inner, byte[] password, int check) {
      ZipEncryptStream s = new ZipEncryptStream(inner) { traditional = new ZipCryptoKeys(password) };
      byte[] header = new byte[12];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(header);
      header[11] = (byte) check;
      s.Write(header, 0, 12);
      return s;
    }

    /// <summary>WinZip AES: salt and verifier first, the authentication code at Finish.</summary>
    public static ZipEncryptStream Aes(Stream inner, WinZipAesKeys keys) {
      inner.Write(keys.Salt, 0, keys.Salt.Length);
      inner.Write(keys.Verifier, 0, 2);
      return new ZipEncryptStream(inner) { counter = new AesCounterMode(keys.Key), mac = new HMACSHA1(keys.MacKey) };
    }

    public override void Write(byte[] buffer, int offset, int count) {
      byte[] data = ArchiveHelpers.M(buffer, offset, count);
      if (traditional != null) {
        for (int i = 0; i < count; i++) data[i] = traditional.Encrypt(data[i]);
      } else {
        counter.Transform(data, 0, count);
        mac.TransformBlock(data, 0, count, null, 0);
      }
      inner.Write(data, 0, count);
    }

    public void Finish() {
      if (mac == null) return;
      mac.TransformFinalBlock(EmptyBytes.qb, 0, 0);
      inner.Write(mac.Hash, 0, 10);
    }

    public override void Flush() {}
    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
  }

  /// <summary>Keys derived while reading one archive, kept by salt and password so each is derived once.</summary>
  internal class CryptoState {
    private readonly Dictionary<string, WinZipAesKeys> keys = new Dictionary<string, WinZipAesKeys>();

    internal WinZipAesKeys Get(byte[] password, int strength, byte[] salt) {
      string id = strength + ":" + ArchiveHelpers.q(salt) + ":" + ArchiveHelpers.q(password);
      WinZipAesKeys found;
      if (!keys.TryGetValue(id, out found)) keys[id] = found = WinZipAesKeys.Derive(password, strength, salt);
      return found;
    }
  }

  /// <summary>Reader side of the ciphers: data is decrypted as it is read, checked where the cipher has a check.</summary>
  internal abstract class DecryptingStream : Stream {
    protected readonly Stream inner;
    protected long remaining;

    protected DecryptingStream(Stream inner, long length) {
      this.inner = inner;
      remaining = length;
    }

    protected static void ReadFully(Stream s, byte[] buffer) {
      int total = 0;
      while (total < buffer.Length) {
        int read = s.Read(buffer, total, buffer.Length - total);
        if (read == 0) throw new ArchiveException(101, "Unexpected end of encrypted data.");
        total += read;
      }
    }

    public override int Read(byte[] buffer, int offset, int count) {
      if (remaining <= 0) {
        End();
        return 0;
      }
      int read = inner.Read(buffer, offset, (int) Math.Min(count, remaining));
      if (read == 0) throw new ArchiveException(101, "Unexpected end of encrypted data.");
      remaining -= read;
      Decrypt(buffer, offset, read);
      return read;
    }

    protected abstract void Decrypt(byte[] buffer, int offset, int count);

    protected virtual void End() {}

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override void Flush() {}
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
  }

  /// <summary>Traditional zip decryption; the check byte matches the CRC or the time (data descriptor entries).</summary>
  internal class PkzipDecryptStream : StreamWrapper {
    public PkzipDecryptStream(StreamWrapper source, byte[] password, long crc, int dosTime) : base(new Traditional(source.V, password, crc, dosTime)) {}

    private sealed class Traditional : DecryptingStream {
      private readonly ZipCryptoKeys keys;

      public Traditional(Stream inner, byte[] password, long crc, int dosTime) : base(inner, long.MaxValue) {
        keys = new ZipCryptoKeys(password);
        byte[] header = new byte[12];
        ReadFully(inner, header);
        byte check = 0;
        foreach (byte b in header) check = keys.Decrypt(b);
        if (check != (byte) (crc >> 24) && check != (byte) (dosTime >> 8)) throw new ArchiveException(105, "The password is incorrect.");
      }

      public override int Read(byte[] buffer, int offset, int count) {
        int read = inner.Read(buffer, offset, count);
        Decrypt(buffer, offset, read);
        return read;
      }

      protected override void Decrypt(byte[] buffer, int offset, int count) {
        for (int i = 0; i < count; i++) buffer[offset + i] = keys.Decrypt(buffer[offset + i]);
      }
    }
  }

  /// <summary>WinZip AES decryption: verifier checked first, authentication code at the end.</summary>
  internal class WinZipAesStream : StreamWrapper {
    public WinZipAesStream(StreamWrapper source, byte[] password, int strength, long compressedSize, CryptoState state)
      : base(new AesReader(source.V, password, strength, compressedSize, state ?? new CryptoState())) {}

    private sealed class AesReader : DecryptingStream {
      private readonly AesCounterMode counter;
      private readonly HMACSHA1 mac;
      private bool checkedMac;

      public AesReader(Stream inner, byte[] password, int strength, long compressedSize, CryptoState state)
        : base(inner, compressedSize - WinZipAesKeys.SaltLength(strength) - 12) {
        if (strength < 1 || strength > 3 || remaining < 0) throw new ArchiveException(101, "Invalid AES entry.");
        byte[] salt = new byte[WinZipAesKeys.SaltLength(strength)], verifier = new byte[2];
        ReadFully(inner, salt);
        ReadFully(inner, verifier);
        WinZipAesKeys keys = state.Get(password, strength, salt);
        if (keys.Verifier[0] != verifier[0] || keys.Verifier[1] != verifier[1]) throw new ArchiveException(105, "The password is incorrect.");
        counter = new AesCounterMode(keys.Key);
        mac = new HMACSHA1(keys.MacKey);
      }

      protected override void Decrypt(byte[] buffer, int offset, int count) {
        mac.TransformBlock(buffer, offset, count, null, 0);
        counter.Transform(buffer, offset, count);
      }

      protected override void End() {
        if (checkedMac) return;
        checkedMac = true;
        byte[] code = new byte[10];
        ReadFully(inner, code);
        mac.TransformFinalBlock(EmptyBytes.qb, 0, 0);
        for (int i = 0; i < 10; i++) {
          if (mac.Hash[i] != code[i]) throw new ArchiveException(101, "The authentication code of the entry does not match.");
        }
      }
    }
  }

  /// <summary>
  /// PKWARE strong encryption: the decryption header before the data holds the IV, the random
  /// data encrypted with the password's key, and a validation block with its CRC. Keys come from
  /// SHA-1 digests as the format derives them; the data is CBC with that key and IV.
  /// </summary>
  internal class LegacyDecryptStream : StreamWrapper {
    public LegacyDecryptStream(StreamWrapper source, byte[] password, long compressedSize, long crc, long uncompressedSize)
      : base(Open(source.V, password, compressedSize, crc, uncompressedSize)) {}

    private static Stream Open(Stream inner, byte[] password, long compressedSize, long crc, long uncompressedSize) {
      BinaryReader r = new BinaryReader(inner);
      int ivSize = r.ReadUInt16();
      byte[] iv = r.ReadBytes(ivSize);
      int headerSize = r.ReadInt32();
      r.ReadUInt16();
      int algorithm = r.ReadUInt16(), bits = r.ReadUInt16();
      r.ReadUInt16();
      byte[] erd = r.ReadBytes(r.ReadUInt16());
      if (r.ReadInt32() != 0) throw new ArchiveException(199, "Certificate encryption is not supported.");
      byte[] validation = r.ReadBytes(r.ReadUInt16());
      SymmetricAlgorithm cipher = Algorithm(algorithm);
      if (ivSize == 0) {
        iv = new byte[16];
        new ByteBuilder().U32(crc).U64(uncompressedSize).ToArray().CopyTo(iv, 0);
      }
      iv = ArchiveHelpers.M(iv, 0, cipher.BlockSize / 8);
      int keyLength = bits / 8;
      byte[] random = Unpad(Cbc(cipher, DeriveKey(Sha1(password), keyLength), iv, erd));
      byte[] fileKey = DeriveKey(Sha1(Concat(iv, random)), keyLength);
      byte[] check = Cbc(cipher, fileKey, iv, validation);
      Crc32Hasher hasher = new Crc32Hasher();
      hasher.l(check, 0, check.Length - 4);
      if (check.Length < 4 || hasher.BT() != (BitConverter.ToUInt32(check, check.Length - 4) & 0xFFFFFFFFL)) {
        throw new ArchiveException(105, "The password is incorrect.");
      }
      long dataLength = compressedSize - 2 - ivSize - 4 - headerSize;
      cipher.Mode = CipherMode.CBC;
      cipher.Padding = PaddingMode.None;
      return new CryptoStream(new BoundedStream(inner, dataLength), cipher.CreateDecryptor(fileKey, iv), CryptoStreamMode.Read);
    }

    private static SymmetricAlgorithm Algorithm(int id) {
      switch (id) {
        case 0x6601: return DES.Create();
        case 0x6602: case 0x6702: return RC2.Create();
        case 0x6603: case 0x6609: return TripleDES.Create();
        case 0x660E: case 0x660F: case 0x6610: return Aes.Create();
        default: throw new ArchiveException(199, "Unsupported encryption algorithm.");
      }
    }

    private static byte[] Cbc(SymmetricAlgorithm cipher, byte[] key, byte[] iv, byte[] data) {
      cipher.Mode = CipherMode.CBC;
      cipher.Padding = PaddingMode.None;
      using (ICryptoTransform t = cipher.CreateDecryptor(key, iv)) return t.TransformFinalBlock(data, 0, data.Length);
    }

    private static byte[] Unpad(byte[] data) {
      int pad = data.Length > 0 ? data[data.Length - 1] : 0;
      return pad > 0 && pad <= 16 && pad <= data.Length ? ArchiveHelpers.M(data, 0, data.Length - pad) : data;
    }

    private static byte[] Sha1(byte[] data) {
      using (SHA1 sha = SHA1.Create()) return sha.ComputeHash(data);
    }

    private static byte[] Concat(byte[] a, byte[] b) {
      byte[] all = new byte[a.Length + b.Length];
      a.CopyTo(all, 0);
      b.CopyTo(all, a.Length);
      return all;
    }

    /// <summary>SHA-1 of 64 bytes of 0x36 and of 0x5C, each XORed with the digest, joined.</summary>
    private static byte[] DeriveKey(byte[] digest, int length) {
      byte[] a = new byte[64], b = new byte[64];
      for (int i = 0; i < 64; i++) {
        a[i] = (byte) (0x36 ^ (i < digest.Length ? digest[i] : 0));
        b[i] = (byte) (0x5C ^ (i < digest.Length ? digest[i] : 0));
      }
      return ArchiveHelpers.M(Concat(Sha1(a), Sha1(b)), 0, length);
    }

    private sealed class BoundedStream : DecryptingStream {
      public BoundedStream(Stream inner, long length) : base(inner, length) {}
      protected override void Decrypt(byte[] buffer, int offset, int count) {}
    }
  }
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
  /// <summary>
  /// AES through Windows CNG (bcrypt) for CngCryptoTransform and the XTS sector calls: ECB/CBC/CFB keys
  /// with the IV chained across calls, PKCS7 padding by BCRYPT_BLOCK_PADDING, zero padding by hand;
  /// XTS (CipherMode 7) per data unit with a rising tweak, on CNG's XTS-AES when the Windows
  /// implementation is chosen, else on the library's own XtsTransform.
  /// </summary>
  internal class CngBlockEngine {
    private const CipherMode XtsMode = (CipherMode)7;
    private const int BlockPaddingFlag = 1, AesBlockSize = 16;
    /// <summary>CNG gives CFB with a full-block (128-bit) feedback from Windows 8 on.</summary>
    public static readonly bool SupportsFullCfb = Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2);

    /// <summary>CNG has XTS-AES from Windows 10 (1709) on; probed by opening the provider.</summary>
    public static readonly bool XtsSupported = ProbeXts();

    private static bool ProbeXts() {
      if (!ByteConstants.IsWindows()) return false;
      try {
        IntPtr provider;
        if (BCryptNative.OpenAlgorithmProvider(out provider, "XTS-AES", null, 0) != 0) return false;
        BCryptNative.CloseAlgorithmProvider(provider, 0);
        return true;
      } catch (Exception) {
        return false;
      }
    }

    private IntPtr algorithm, key;
    private byte[] secret, iv;
    private bool encrypting, winImplementation;
    private CipherMode mode;
    private PaddingMode padding;
    private int feedback, dataUnitLength, sectorSize;
    private long tweak;
    private XtsTransform managedXts;

    public void Initialize(byte[] keyBytes, byte[] ivBytes, bool encrypt, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) {
      secret = keyBytes; iv = ivBytes == null ? null : (byte[])ivBytes.Clone();
      encrypting = encrypt; mode = cipherMode; padding = paddingMode; feedback = feedbackSize;
    }
    public void InitializeXts(byte[] keyBytes, int dataUnitSize) {
      Initialize(keyBytes, null, true, XtsMode, PaddingMode.None, 0);
      winImplementation = true;
      sectorSize = dataUnitSize;
    }
    public void SetDataUnitLength(int value) { dataUnitLength = value; }
    public void SetInitialTweak(long value) { tweak = value; }
    public void SetWinImplementation(bool value) { winImplementation = value; }
    public CipherMode GetMode() { return mode; }
    public PaddingMode GetPadding() { return padding; }
    public int GetBlockSize() { return mode == CipherMode.CFB ? Math.Max(1, feedback / 8) : AesBlockSize; }

    private static byte[] Utf16(string value) { return Encoding.Unicode.GetBytes(value + "\0"); }

    private void OpenKey() {
      if (key != IntPtr.Zero) return;
      bool xts = mode == XtsMode;
      int status = BCryptNative.OpenAlgorithmProvider(out algorithm, xts ? "XTS-AES" : "AES", null, 0);
      if (status != 0) throw new CryptographicException("Cannot open the CNG AES provider. Error: " + status);
      if (!xts) {
        string chaining = mode == CipherMode.ECB ? "ChainingModeECB" : mode == CipherMode.CBC ? "ChainingModeCBC"
          : mode == CipherMode.CFB ? "ChainingModeCFB" : null;
        if (chaining == null) throw new CryptographicException("Cipher mode " + mode + " is not supported by CNG.");
        BCryptNative.SetProperty(algorithm, BCryptNative.ChainingModeProperty, Utf16(chaining));
        if (mode == CipherMode.CFB) BCryptNative.SetProperty(algorithm, "MessageBlockLength", BitConverter.GetBytes(GetBlockSize()));
      }
      status = BCryptNative.GenerateSymmetricKey(algorithm, out key, IntPtr.Zero, 0, secret, secret.Length, 0);
      if (status != 0) throw new CryptographicException("Cannot create the CNG key. Error: " + status);
      if (xts) BCryptNative.SetProperty(key, "MessageBlockLength", BitConverter.GetBytes(dataUnitLength > 0 ? dataUnitLength : sectorSize > 0 ? sectorSize : 512));
    }

    public int Encrypt(byte[] input, int offset, int count, byte[] output, int outputOffset, bool final) {
      if (mode == XtsMode) return TransformXts(input, offset, count, output, outputOffset, true);
      if (final && padding == PaddingMode.Zeros && count % AesBlockSize != 0) {
        byte[] padded = new byte[(count / AesBlockSize + 1) * AesBlockSize];
        Buffer.BlockCopy(input, offset, padded, 0, count);
        input = padded; offset = 0; count = padded.Length;
      }
      return Run(input, offset, count, output, outputOffset, final && padding == PaddingMode.PKCS7, true);
    }
    public int Decrypt(byte[] input, int offset, int count, byte[] output, int outputOffset, bool final) {
      if (mode == XtsMode) return TransformXts(input, offset, count, output, outputOffset, false);
      return Run(input, offset, count, output, outputOffset, final && padding == PaddingMode.PKCS7, false);
    }

    private int Run(byte[] input, int offset, int count, byte[] output, int outputOffset, bool pad, bool encrypt) {
      OpenKey();
      byte[] data = new byte[count];
      Buffer.BlockCopy(input, offset, data, 0, count);
      byte[] result = new byte[count + AesBlockSize];
      byte[] chain = mode == CipherMode.ECB ? null : iv;
      int written, flags = pad ? BlockPaddingFlag : 0;
      int status = encrypt
        ? BCryptNative.Encrypt(key, data, count, IntPtr.Zero, chain, chain == null ? 0 : chain.Length, result, result.Length, out written, flags)
        : BCryptNative.Decrypt(key, data, count, IntPtr.Zero, chain, chain == null ? 0 : chain.Length, result, result.Length, out written, flags);
      if (status != 0) throw new CryptographicException((encrypt ? "Encryption" : "Decryption") + " failed. Error: " + status);
      Buffer.BlockCopy(result, 0, output, outputOffset, written);
      return written;
    }

    /// <summary>XTS over whole data units: each unit takes the next tweak, starting at the initial one.</summary>
    private int TransformXts(byte[] input, int offset, int count, byte[] output, int outputOffset, bool encrypt) {
      int unit = dataUnitLength > 0 ? dataUnitLength : count;
      for (int done = 0; done < count; done += unit) {
        byte[] sector = new byte[Math.Min(unit, count - done)];
        Buffer.BlockCopy(input, offset + done, sector, 0, sector.Length);
        if (encrypt) EncryptSector(sector, tweak); else DecryptSector(sector, tweak);
        tweak++;
        Buffer.BlockCopy(sector, 0, output, outputOffset + done, sector.Length);
      }
      return count;
    }

    public void EncryptSector(byte[] data, long sector) { Sector(data, sector, true); }
    public void DecryptSector(byte[] data, long sector) { Sector(data, sector, false); }

    private void Sector(byte[] data, long sector, bool encrypt) {
      if (!winImplementation) {
        if (managedXts == null) { managedXts = new XtsTransform(secret); managedXts.SetSectorSize(data.Length); }
        if (encrypt) managedXts.EncryptSector(data, sector); else managedXts.DecryptSector(data, sector);
        return;
      }
      OpenKey();
      byte[] tweakBytes = BitConverter.GetBytes((ulong)sector);
      byte[] result = new byte[data.Length];
      int written;
      int status = encrypt
        ? BCryptNative.Encrypt(key, data, data.Length, IntPtr.Zero, tweakBytes, tweakBytes.Length, result, result.Length, out written, 0)
        : BCryptNative.Decrypt(key, data, data.Length, IntPtr.Zero, tweakBytes, tweakBytes.Length, result, result.Length, out written, 0);
      if (status != 0) throw new CryptographicException("XTS " + (encrypt ? "encryption" : "decryption") + " failed. Error: " + status);
      Buffer.BlockCopy(result, 0, data, 0, written);
    }

    public void Release() {
      if (key != IntPtr.Zero) { BCryptNative.DestroyKey(key); key = IntPtr.Zero; }
      if (algorithm != IntPtr.Zero) { BCryptNative.CloseAlgorithmProvider(algorithm, 0); algorithm = IntPtr.Zero; }
    }
  }
}

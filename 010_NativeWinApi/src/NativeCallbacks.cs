using System;
using System.Runtime.InteropServices;

namespace NativeWinApi {
/// <summary>
/// Opaque native block that CertStoreDetails.Details points at; it is only passed on, never read.
/// </summary>
internal struct OpaqueDetailsBlock
{
}
}

namespace nsoftware.Sys.Internal.Public {
  /// <summary>
  /// The last 8 bytes (16 hexadecimal digits) of a GUID.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal unsafe struct GUIDData {
    public fixed byte Data[8];
  }

  public static class SystemCrypto {
    /// <summary>
    /// PFN_CRYPT_GET_SIGNER_CERTIFICATE: returns the signer's CERT_CONTEXT from the message's store.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate IntPtr CryptGetSignerCertificateCallbackDelegate(IntPtr pvGetArg, uint dwCertEncodingType, IntPtr pSignerId, IntPtr hMsgCertStore);
  }

  public static class WinSSL {
    /// <summary>
    /// PFNCryptStreamOutputCallback: receives each chunk of a protect or unprotect stream.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate uint PFNCryptStreamOutputCallbackDelegate(IntPtr pvCallbackCtxt, IntPtr pbData, uint cbData, bool fFinal);

    // CryptoAPI provider calls, held as delegates: callers both invoke them and bind their .Invoke.
    public delegate bool CryptAcquireContextDelegate(ref IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);
    public delegate bool CryptGetParamDelegate(IntPtr hHandle, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);
    public delegate bool CryptReleaseContextDelegate(IntPtr hProv, uint dwFlags);
    public static readonly CryptAcquireContextDelegate CryptAcquireContext = CryptAcquireContextW;
    public static readonly CryptGetParamDelegate CryptGetKeyParam = CryptGetKeyParamNative;
    public static readonly CryptGetParamDelegate CryptGetProvParam = CryptGetProvParamNative;
    public static readonly CryptReleaseContextDelegate CryptReleaseContext = CryptReleaseContextNative;

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern bool CryptAcquireContextW(ref IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);
    [DllImport("advapi32.dll", EntryPoint = "CryptGetKeyParam", SetLastError = true)]
    static extern bool CryptGetKeyParamNative(IntPtr hKey, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);
    [DllImport("advapi32.dll", EntryPoint = "CryptGetProvParam", SetLastError = true)]
    static extern bool CryptGetProvParamNative(IntPtr hProv, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);
    [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext", SetLastError = true)]
    static extern bool CryptReleaseContextNative(IntPtr hProv, uint dwFlags);
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool CryptGetUserKey(IntPtr hProv, int dwKeySpec, ref IntPtr phUserKey);
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool CryptGenKey(IntPtr hProv, int Algid, uint dwFlags, ref IntPtr phKey);
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool CryptImportKey(IntPtr hProv, byte[] pbData, int dwDataLen, IntPtr hPubKey, uint dwFlags, ref IntPtr phKey);

    /// <summary>CertEnumSystemStore callback (PFN_CERT_ENUM_SYSTEM_STORE).</summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate bool StoreEnumCallbackDelegate(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);
    [DllImport("crypt32.dll", SetLastError = true)]
    public static extern bool CertEnumSystemStore(int dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, StoreEnumCallbackDelegate pfnEnum);
    [DllImport("crypt32.dll")]
    public static extern void CertFreeCertificateChain(IntPtr pChainContext);
    [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr CertOpenStore(int lpszStoreProvider, int dwEncodingType, IntPtr hCryptProv, int dwFlags, string pvPara);
    [DllImport("crypt32.dll", EntryPoint = "CryptFindOIDInfo")]
    static extern IntPtr CryptFindOIDInfo(uint dwKeyType, byte[] pvKey, int dwGroupId);

    /// <summary>CryptFindOIDInfo, returning the found entry's pwszName (after cbSize and pszOID), or null.</summary>
    public static string CryptFindOIDInfoReturnString(uint dwKeyType, byte[] pvKey, int dwGroupId) {
      IntPtr info = CryptFindOIDInfo(dwKeyType, pvKey, dwGroupId);
      return info == IntPtr.Zero ? null : Marshal.PtrToStringUni(Marshal.ReadIntPtr(info, 2 * IntPtr.Size));
    }

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern int NCryptSetProperty(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern int NCryptExportKey(IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
  }
}

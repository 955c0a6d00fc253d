using System;
using System.Runtime.InteropServices;

namespace NativeWinApi {
/// <summary>
/// Opaque native block that CertStoreDetails.Details points at; it is only passed on, never read.
/// </summary>
internal struct _4e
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
  }
}

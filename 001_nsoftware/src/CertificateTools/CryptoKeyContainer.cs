namespace CertificateTools {
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

  // Absent handle-release pair of the CryptoAPI key container (Crypto.cs), written from its callers
  // (ReleaseResources, the finalizer, TryGetUserKey). Windows-only; with no handle held nothing is called.
  internal partial class CryptoKeyContainer
  {
    // Releases the provider context; a second call does nothing.
    private void _4QH()
    {
      if (providerHandle != IntPtr.Zero) {
        WinSSL.CryptReleaseContext(providerHandle, 0);
        providerHandle = IntPtr.Zero;
      }
    }

    // Destroys the key handle, so a new lookup starts without one.
    private void _57D()
    {
      if (keyHandle != IntPtr.Zero) {
        CryptDestroyKey(keyHandle);
        keyHandle = IntPtr.Zero;
      }
    }

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool CryptDestroyKey(IntPtr key);
  }
}

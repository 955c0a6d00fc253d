using System;
using System.Runtime.InteropServices;

namespace CertificateTools
{
    abstract partial class CngAesCipher
    {
        /// <summary>Destroys the imported key and frees its key object; SetKey calls it before each import.</summary>
        private void ReleaseKey()
        {
            if (keyHandle != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;
            }
            if (keyObject != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(keyObject);
                keyObject = IntPtr.Zero;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                ReleaseKey();
                if (providerHandle != IntPtr.Zero)
                {
                    BCryptNative.CloseAlgorithmProvider(providerHandle, 0);
                    providerHandle = IntPtr.Zero;
                }
                disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}

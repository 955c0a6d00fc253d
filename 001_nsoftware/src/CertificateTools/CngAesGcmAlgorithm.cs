/*
 * Sets the AES provider's chaining mode to GCM at construction, passing the mode name as UTF-16
 * bytes, and generates 12-byte random IVs.
 */
using System.Text;
using System.Security.Cryptography;

namespace CertificateTools
{
    class CngAesGcmAlgorithm : CngAesCipher
    {
        public CngAesGcmAlgorithm()
        {
            byte[] mode = System.Text.Encoding.Unicode.GetBytes(BCryptNative.ChainModeGcm);
            BCryptNative.SetProperty(providerHandle, BCryptNative.ChainingModeProperty, mode);
        }

        public override void GenerateIv()
        {
            SetIv(CryptoRandom.GetBytes(12)); // the recommended size
        }
    }
}

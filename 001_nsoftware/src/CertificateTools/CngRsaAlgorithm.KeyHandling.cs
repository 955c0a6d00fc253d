using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CertificateTools
{
    partial class CngRsaAlgorithm
    {
        /// <summary>True when the key handle was created here; handles taken by AttachHandle stay the caller's.</summary>
        private bool ownsKey;

        /// <summary>
        /// Takes an existing CNG key handle (a certificate's private key). Only the public part is
        /// read back, since such keys are usually not exportable.
        /// </summary>
        public void AttachHandle(IntPtr handle, string name)
        {
            ReleaseKey();
            keyHandle = handle;
            ownsKey = false;
            ReadKeyBlob(false, ref keyParams);
        }

        /// <summary>
        /// The provider's reset (CryptoFacade.ResetEngine): the key is dropped, so the next export
        /// creates a new pair.
        /// </summary>
        public void GenerateKeyPair()
        {
            ReleaseKey();
            keyParams = new RSAParameters();
        }

        private void GenerateKeyPair(int keyBits)
        {
            ReleaseKey();
            keyHandle = NCryptNative.CreateKey(algorithmName, keyBits, null);
            ownsKey = true;
        }

        /// <summary>
        /// Imports the key as an RSAPRIVATEBLOB when P and Q are present, else as an RSAPUBLICBLOB:
        /// magic, bit length, exponent/modulus/prime sizes (little-endian), then the big-endian
        /// exponent, modulus, P and Q.
        /// </summary>
        private void ImportKeyBlob(RSAParameters parameters)
        {
            bool hasPrivate = parameters.P != null && parameters.P.Length > 0 && parameters.Q != null && parameters.Q.Length > 0;
            int primeSize = hasPrivate ? parameters.P.Length : 0;
            int subprimeSize = hasPrivate ? parameters.Q.Length : 0;
            byte[] blob = new byte[24 + parameters.Exponent.Length + parameters.Modulus.Length + primeSize + subprimeSize];
            Array.Copy(hasPrivate ? BCryptNative.RsaPrivateMagic : BCryptNative.RsaPublicMagic, 0, blob, 0, 4);
            BitConverter.GetBytes(parameters.Modulus.Length * 8).CopyTo(blob, 4);
            BitConverter.GetBytes(parameters.Exponent.Length).CopyTo(blob, 8);
            BitConverter.GetBytes(parameters.Modulus.Length).CopyTo(blob, 12);
            BitConverter.GetBytes(primeSize).CopyTo(blob, 16);
            BitConverter.GetBytes(subprimeSize).CopyTo(blob, 20);
            int offset = 24;
            Array.Copy(parameters.Exponent, 0, blob, offset, parameters.Exponent.Length);
            offset += parameters.Exponent.Length;
            Array.Copy(parameters.Modulus, 0, blob, offset, parameters.Modulus.Length);
            offset += parameters.Modulus.Length;
            if (hasPrivate)
            {
                Array.Copy(parameters.P, 0, blob, offset, primeSize);
                offset += primeSize;
                Array.Copy(parameters.Q, 0, blob, offset, subprimeSize);
            }

            ReleaseKey();
            keyHandle = NCryptNative.ImportExportableKey(hasPrivate ? BCryptNative.RsaPrivateBlob : BCryptNative.RsaPublicBlob, blob);
            ownsKey = true;
            keyParams = parameters;
        }

        /// <summary>
        /// useOaep selects OAEP with hashAlgorithm (SHA1 when empty) and the label; otherwise PKCS #1
        /// v1.5. CNG uses the one hash for OAEP and MGF1, so mgfHashAlgorithm is not passed on.
        /// </summary>
        public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            return Transform(data, useOaep, label, hashAlgorithm, true);
        }

        public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
        {
            return Transform(data, useOaep, label, hashAlgorithm, false);
        }

        private byte[] Transform(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, bool encrypt)
        {
            if (keyHandle == IntPtr.Zero)
                throw new NativeException("Specified RSA keys are invalid.");

            BCryptNative.BCryptOaepPaddingInfo paddingInfo = new BCryptNative.BCryptOaepPaddingInfo();
            int flags = NCryptNative.Pkcs1PaddingFlag;
            if (useOaep)
            {
                flags = NCryptNative.OaepEncryptFlag;
                paddingInfo.AlgorithmId = NormalizeHashName(hashAlgorithm);
                if (label != null && label.Length > 0)
                {
                    paddingInfo.Label = Marshal.AllocHGlobal(label.Length);
                    Marshal.Copy(label, 0, paddingInfo.Label, label.Length);
                    paddingInfo.LabelSize = label.Length;
                }
            }
            try
            {
                int outlen = 0;
                uint status = encrypt
                    ? NCryptNative.Encrypt(keyHandle, data, data.Length, ref paddingInfo, null, 0, out outlen, flags)
                    : NCryptNative.Decrypt(keyHandle, data, data.Length, ref paddingInfo, null, 0, out outlen, flags);
                if (status != 0) CheckStatus(status);

                byte[] output = new byte[outlen];
                status = encrypt
                    ? NCryptNative.Encrypt(keyHandle, data, data.Length, ref paddingInfo, output, output.Length, out outlen, flags)
                    : NCryptNative.Decrypt(keyHandle, data, data.Length, ref paddingInfo, output, output.Length, out outlen, flags);
                if (status != 0) CheckStatus(status);

                if (outlen != output.Length)
                {
                    byte[] trimmed = new byte[outlen];
                    Array.Copy(output, 0, trimmed, 0, outlen);
                    output = trimmed;
                }
                return output;
            }
            finally
            {
                if (paddingInfo.Label != IntPtr.Zero) Marshal.FreeHGlobal(paddingInfo.Label);
            }
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseKey();
            base.Dispose(disposing);
        }

        private void ReleaseKey()
        {
            if (ownsKey) NCryptNative.FreeObject(ref keyHandle);
            keyHandle = IntPtr.Zero;
            ownsKey = false;
        }
    }
}

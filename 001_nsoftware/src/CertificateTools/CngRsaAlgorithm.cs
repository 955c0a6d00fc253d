/*
 * Wraps an NCrypt RSA key handle. ExportKey generates a key pair on first use, then reads an
 * exported key blob into RSAParameters, which stay cached in keyParams for GetParameters. Sign and
 * VerifySignature pick PSS or OAEP padding info from signDataFirst and name the hash only in
 * compatibility mode. EnsureExportable completes a private key that lacks its CRT values: it
 * imports the key, allows plaintext export, and reads the full private blob back. Nonzero NCrypt
 * statuses become NativeException messages through CheckStatus.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace CertificateTools
{
    partial class CngRsaAlgorithm : AsymmetricAlgorithm, IRsaProvider
    {
        ~CngRsaAlgorithm()
        {
            Dispose(false);
        }

        public void ImportParameters(RSAParameters parameters)
        {
            ImportKeyBlob(parameters);
        }

        public RSAParameters GetParameters()
        {
            // Returns the parameters from the last ReadKeyBlob without touching the key handle, so
            // it is empty until a key has been exported.
            return keyParams;
        }

        public RSAParameters GetParametersForSize(int keyBits)
        {
            return ExportKey(keyBits, true);
        }

        public RSAParameters ExportKey(int keyBits, bool private_parameter)
        {
            // The key pair is created only when no handle exists; otherwise keyBits is ignored and
            // the current key is read.
            if (keyHandle == IntPtr.Zero)
                GenerateKeyPair(keyBits);

            // Get values from the key blob
            ReadKeyBlob(private_parameter, ref keyParams);
            return keyParams;
        }

        private void ReadKeyBlob(bool private_parameter, ref RSAParameters parameters)
        {
            uint status = 0;
            int keyBlobLength = 0;
            string keyType = (private_parameter) ? "RSAFULLPRIVATEBLOB" : "RSAPUBLICBLOB";

            // Get the blob size
            status = NCryptNative.ExportKey(keyHandle, IntPtr.Zero, keyType, IntPtr.Zero, null, 0, out keyBlobLength, 0);
            if (status != 0) CheckStatus(status);

            // Get the actual blob
            byte[] keyBlob = new byte[keyBlobLength];
            status = NCryptNative.ExportKey(keyHandle, IntPtr.Zero, keyType, IntPtr.Zero, keyBlob, keyBlob.Length, out keyBlobLength, 0);
            if (status != 0) CheckStatus(status);

            // Get the RSA parameters from the blob
            parameters = new RSAParameters();

            string header = "";
            int headerIndex = 0;

            // The blob type comes from its first 4 bytes; if none of the three magics match,
            // header stays empty and the blob is parsed as public.
            if (ByteBuffer2.Matches(keyBlob, 0, BCryptNative.RsaFullPrivateMagic, headerIndex, 4)) header = BCryptNative.RsaFullPrivateBlob;
            else if (ByteBuffer2.Matches(keyBlob, 0, BCryptNative.RsaPrivateMagic, headerIndex, 4)) header = BCryptNative.RsaPrivateBlob;
            else if (ByteBuffer2.Matches(keyBlob, 0, BCryptNative.RsaPublicMagic, headerIndex, 4)) header = BCryptNative.RsaPublicBlob;
            headerIndex += 4;

            // The field is read only to step past it; its value is not used.
            StringUtil.ReadLittleEndian(keyBlob, headerIndex, 4); // skip, not used
            headerIndex += 4;

            int exponentSize = (int)StringUtil.ReadLittleEndian(keyBlob, headerIndex, 4);
            headerIndex += 4;

            int modulusSize = (int)StringUtil.ReadLittleEndian(keyBlob, headerIndex, 4);
            headerIndex += 4;

            // A public blob's two size fields are skipped and both sizes stay 0, so the reads below
            // take no prime fields.
            int primeSize = 0, subprimeSize = 0;
            if (header == BCryptNative.RsaFullPrivateBlob || header == BCryptNative.RsaPrivateBlob)
            {
                primeSize = (int)StringUtil.ReadLittleEndian(keyBlob, headerIndex, 4);
                headerIndex += 4;

                subprimeSize = (int)StringUtil.ReadLittleEndian(keyBlob, headerIndex, 4);
                headerIndex += 4;
            }
            else headerIndex += 8;

            // obtain the key components
            parameters.Exponent = new byte[exponentSize];
            Array.Copy(keyBlob, headerIndex, parameters.Exponent, 0, exponentSize);
            headerIndex += exponentSize;

            parameters.Modulus = new byte[modulusSize];
            Array.Copy(keyBlob, headerIndex, parameters.Modulus, 0, modulusSize);
            headerIndex += modulusSize;

            // Components follow the header in order Exponent, Modulus, P, Q, then for a full
            // private blob DP, DQ, InverseQ and D. With a 3-byte exponent, 256-byte modulus and
            // 128-byte primes, the 24-byte header puts the exponent at 24, modulus at 27, P at
            // 283, Q at 411, DP at 539, DQ at 667, InverseQ at 795 and D at 923.
            if (header == BCryptNative.RsaFullPrivateBlob || header == BCryptNative.RsaPrivateBlob)
            {
                parameters.P = new byte[primeSize];
                Array.Copy(keyBlob, headerIndex, parameters.P, 0, primeSize);
                headerIndex += primeSize;

                parameters.Q = new byte[subprimeSize];
                Array.Copy(keyBlob, headerIndex, parameters.Q, 0, subprimeSize);
                headerIndex += subprimeSize;

                // A plain private blob stops after Q, so DP, DQ, InverseQ and D stay null.
                if (header == BCryptNative.RsaFullPrivateBlob)
                {
                    parameters.DP = new byte[primeSize];
                    Array.Copy(keyBlob, headerIndex, parameters.DP, 0, primeSize);
                    headerIndex += primeSize;

                    parameters.DQ = new byte[subprimeSize];
                    Array.Copy(keyBlob, headerIndex, parameters.DQ, 0, subprimeSize);
                    headerIndex += subprimeSize;

                    parameters.InverseQ = new byte[primeSize];
                    Array.Copy(keyBlob, headerIndex, parameters.InverseQ, 0, primeSize);
                    headerIndex += primeSize;

                    // get the private exponent
                    parameters.D = new byte[modulusSize];
                    Array.Copy(keyBlob, headerIndex, parameters.D, 0, modulusSize);
                }
            }
        }

        public byte[] Sign(byte[] data, string hashAlgorithm, bool signDataFirst, string encoding, int innerLength, bool compatibilityMode)
        {
            byte[] retValue = null;
            uint status = 0;
            int outlen = 0;

            // Signing needs a key loaded by import or generation; a missing handle throws before
            // any native call.
            if (keyHandle == IntPtr.Zero)
                throw new NativeException("Specified RSA keys are invalid.");

            if (signDataFirst)
            {
                BCryptNative.BCryptPssPaddingInfo paddingInfo = new BCryptNative.BCryptPssPaddingInfo();
                // An innerLength of -1 makes the salt length equal to the input length, e.g. 32
                // for a 32-byte hash.
                if (innerLength == -1) innerLength = data.Length;
                paddingInfo.SaltLength = innerLength;
                // Without compatibility mode no hash name goes into the padding info.
                paddingInfo.AlgorithmId = (compatibilityMode ? NormalizeHashName(hashAlgorithm) : null);

                // Get the output buffer size
                status = NCryptNative.SignHashPss(keyHandle, ref paddingInfo, data, data.Length, null, 0, out outlen, NCryptNative.PssPaddingFlag);
                if (status != 0) CheckStatus(status);

                // Get the signature data
                retValue = new byte[outlen];
                status = NCryptNative.SignHashPss(keyHandle, ref paddingInfo, data, data.Length, retValue, retValue.Length, out outlen, NCryptNative.PssPaddingFlag);
                if (status != 0) CheckStatus(status);
            }
            else
            {
                // The other branch signs with the OAEP padding structure and flag, using the same
                // two-call pattern.
                BCryptNative.BCryptOaepPaddingInfo paddingInfo = new BCryptNative.BCryptOaepPaddingInfo();
                paddingInfo.AlgorithmId = (compatibilityMode ? NormalizeHashName(hashAlgorithm) : null);

                // Get the output buffer size
                status = NCryptNative.SignHashOaep(keyHandle, ref paddingInfo, data, data.Length, null, 0, out outlen, NCryptNative.OaepPaddingFlag);
                if (status != 0) CheckStatus(status);

                // Get the signature data
                retValue = new byte[outlen];
                status = NCryptNative.SignHashOaep(keyHandle, ref paddingInfo, data, data.Length, retValue, retValue.Length, out outlen, NCryptNative.OaepPaddingFlag);
                if (status != 0) CheckStatus(status);
            }

            return retValue;
        }

        public bool VerifySignature(byte[] signedData, byte[] rawData, string hashAlgorithm, bool signDataFirst, string encoding, int innerLength, bool compatibilityMode)
        {
            if (keyHandle == IntPtr.Zero)
                throw new NativeException("Specified ECC keys are invalid.");

            uint status = 0;
            if (signDataFirst)
            {
                BCryptNative.BCryptPssPaddingInfo paddingInfo = new BCryptNative.BCryptPssPaddingInfo();
                if (innerLength == -1) innerLength = rawData.Length;
                paddingInfo.SaltLength = innerLength;
                paddingInfo.AlgorithmId = (compatibilityMode ? NormalizeHashName(hashAlgorithm) : null);

                // The salt length rule matches Sign, taken from rawData here, so a signature made
                // with innerLength -1 verifies with -1 on the same input.
                status = NCryptNative.VerifyHashPss(keyHandle, ref paddingInfo, rawData, rawData.Length, signedData, signedData.Length, NCryptNative.PssPaddingFlag);
            }
            else
            {
                BCryptNative.BCryptOaepPaddingInfo paddingInfo = new BCryptNative.BCryptOaepPaddingInfo();
                paddingInfo.AlgorithmId = (compatibilityMode ? NormalizeHashName(hashAlgorithm) : null);

                status = NCryptNative.VerifyHashOaep(keyHandle, ref paddingInfo, rawData, rawData.Length, signedData, signedData.Length, NCryptNative.OaepPaddingFlag);
            }

            // Any nonzero status yields false rather than an exception.
            return (status == 0);
        }

        public string NormalizeHashName(string hashAlgorithm)
        {
            // A null or empty name defaults to SHA1; otherwise the match ignores case, so sha256
            // gives SHA256.
            if (StringUtil.IsNullOrEmpty(hashAlgorithm)) return "SHA1";

            hashAlgorithm = hashAlgorithm.ToUpper();
            if (hashAlgorithm.Equals("SHA1"))
                return "SHA1";
            if (hashAlgorithm.Equals("SHA256"))
                return "SHA256";
            if (hashAlgorithm.Equals("SHA384"))
                return "SHA384";
            if (hashAlgorithm.Equals("SHA512"))
                return "SHA512";
            if (hashAlgorithm.Equals("MD2"))
                return "MD2";
            if (hashAlgorithm.Equals("MD4"))
                return "MD4";
            if (hashAlgorithm.Equals("MD5"))
                return "MD5";

            // Unrecognized names give an empty string.
            return "";
        }

        public override string SignatureAlgorithm
        {
            get { return "RSA"; }
        }

        public override string KeyExchangeAlgorithm
        {
            get { return null; }
        }

        public override void FromXmlString(string xmlString)
        {
        }

        public override string ToXmlString(bool includePrivateParameters)
        {
            return "";
        }

        public void EnsureExportable(ref RSAParameters parameters)
        {
            // Nothing is done unless Exponent, Modulus, P and Q are all present.
            if (parameters.Exponent == null || parameters.Exponent.Length == 0 ||
                    parameters.Modulus == null || parameters.Modulus.Length == 0 ||
                    parameters.P == null || parameters.P.Length == 0 ||
                    parameters.Q == null || parameters.Q.Length == 0)
                return;

            // Parameters that already hold D, DP, DQ and InverseQ are returned as they are.
            if (parameters.D != null && parameters.D.Length != 0 &&
                    parameters.DP != null && parameters.DP.Length != 0 &&
                    parameters.DQ != null && parameters.DQ.Length != 0 &&
                    parameters.InverseQ != null && parameters.InverseQ.Length != 0)
                return;

            ImportKeyBlob(parameters);
            uint status = 0;
            byte[] exportPolicy = BitConverter.GetBytes(NCryptNative.AllowPlaintextExport);

            // The key's export policy is set to allow plaintext export, so the full private blob
            // read next can return the CRT values into parameters.
            status = NCryptNative.SetProperty(keyHandle, "Export Policy", exportPolicy, exportPolicy.Length, 0x80000000u);
            if (status != 0) CheckStatus(status);

            ReadKeyBlob(true, ref parameters);
        }

        private RSAParameters keyParams;
        private IntPtr keyHandle = IntPtr.Zero;

        /*============================================================
        * RSA support methods
        ============================================================*/

        private void CheckStatus(uint status)
        {
            // Zero means success; a few known codes map to fixed messages, and any other is shown
            // in lowercase hex without leading zeros, e.g. 255 as Inner Error: 0xff.
            if (status == 0) return;

            if (status == 0x80090026u)
                throw new NativeException("Inner Error: The supplied handle is invalid.");
            else if (status == 0x80090028u)
                throw new NativeException("Inner Error: The buffer supplied to a function was too small.");
            else if (status == 0x80090029u)
                throw new NativeException("Inner Error: The requested operation is not supported.");
            else if (status == 0x80090027u)
                throw new NativeException("Inner Error: The parameter is incorrect.");
            else if (status == 0x8010006Eu)
                throw new NativeException("Inner Error: The action was canceled by the user.");

            throw new NativeException("Inner Error: 0x" + Convert.ToString((long)status, 16));
        }

        private static string algorithmName = "RSA";
    }
}

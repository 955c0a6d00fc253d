using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools
{
    // KeyCodec's system-trust members (written from their callers: ChainValidator, CertificateManager), over the
    // framework chain engine. Its status bits are the CERT_TRUST_* error values the callers test.
    internal partial class KeyCodec
    {
        private const int TrustIsSelfSigned = 8;

        private static int ChainStatusOf(X509Chain chain)
        {
            int status = 0;
            foreach (X509ChainStatus s in chain.ChainStatus) status |= (int)s.Status;
            return status;
        }

        /// <summary>
        /// Status of the system chain of a certificate held by a native handle: chainStatus gets the error bits,
        /// chainInfo the information bits (self-signed root). Without a handle the root stays untrusted.
        /// </summary>
        public static void _h3D(IntPtr handle, ref int chainStatus, ref int chainInfo)
        {
            if (handle == IntPtr.Zero)
            {
                chainStatus = ChainValidator.UntrustedRootFlag;
                return;
            }
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.Build(new X509Certificate2(handle));
                chainStatus = ChainStatusOf(chain);
                chainInfo = SelfSignedTop(chain) ? TrustIsSelfSigned : 0;
            }
        }

        /// <summary>
        /// Trust of a chain (leaf first) by the platform: 4 (trusted, unspecified by the user) when it builds to a
        /// trusted root, else 5 (recoverable trust failure).
        /// </summary>
        public static int EvaluateClientTrust(byte[][] encoded)
        {
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                for (int i = 1; i < encoded.Length; i++) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(encoded[i]));
                return chain.Build(new X509Certificate2(encoded[0])) ? 4 : 5;
            }
        }

        /// <summary>
        /// Validates a certificate chain (leaf first): errorFlags[0] gets the chain's error bits, infoFlags[0] the
        /// self-signed bit of its top. Roots come from the system stores (the machine's too with
        /// searchMachineStore) and, off Windows, from the CA bundle files in caCertFilePaths.
        /// </summary>
        public static void ValidateChain(Certificate2[] chain, bool useNativeApi, bool searchMachineStore, string caCertFilePaths, int[] errorFlags, int[] infoFlags)
        {
            List<Certificate2> roots = LoadSystemCertificates(caCertFilePaths, searchMachineStore);
            using (X509Chain x = new X509Chain(searchMachineStore))
            {
                x.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                x.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                for (int i = 1; i < chain.Length; i++) x.ChainPolicy.ExtraStore.Add(new X509Certificate2(chain[i].GetCertificateBytes()));
                for (int i = 0; i < roots.Count; i++) x.ChainPolicy.ExtraStore.Add(new X509Certificate2(roots[i].GetCertificateBytes()));
                x.Build(new X509Certificate2(chain[0].GetCertificateBytes()));
                int status = ChainStatusOf(x);
                byte[] top = x.ChainElements[x.ChainElements.Count - 1].Certificate.RawData;
                for (int i = 0; i < roots.Count; i++)
                {
                    if (StringUtil.BytesEqual(top, roots[i].GetCertificateBytes())) { status &= ~ChainValidator.UntrustedRootFlag; break; }
                }
                errorFlags[0] |= status;
                if (SelfSignedTop(x)) infoFlags[0] |= TrustIsSelfSigned;
            }
        }

        private static bool SelfSignedTop(X509Chain chain)
        {
            if (chain.ChainElements.Count == 0) return false;
            X509Certificate2 top = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
            return top.SubjectName.RawData.Length == top.IssuerName.RawData.Length && StringUtil.BytesEqual(top.SubjectName.RawData, top.IssuerName.RawData);
        }
    }
}

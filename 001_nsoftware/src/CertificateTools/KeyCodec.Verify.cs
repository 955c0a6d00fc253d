using System.Collections.Generic;

namespace CertificateTools
{
    // KeyCodec.VerifyChain, the peer-certificate check of the DTLS handshake (written from its caller): the
    // chain the peer sent, checked by ChainValidator as ChainValidator.VerifyChain checks a stored chain.
    internal partial class KeyCodec
    {
        /// <summary>
        /// chainPem: the peer's certificates as PEM text (leaf first); trustedCertsPath: a PEM file of the
        /// certificates trusted as roots; caCertsPath: a PEM file of further CA certificates to build the chain
        /// from; systemCaPaths: the CA bundle files used with the system roots (useSystemRoots); flags: the
        /// ChainValidator validation flags; revocationMode: the ChainValidator revocation mode; validationTime:
        /// the time point ("" = now). error[0] gets a processing error, message[0] the chain status text.
        /// </summary>
        public static uint VerifyChain(Certificate2 certificate, string chainPem, string trustedCertsPath, string caCertsPath,
            string systemCaPaths, int flags, string[] error, string[] message, int revocationMode, bool useSystemRoots,
            string validationTime)
        {
            uint result = BitLength._gME;
            try
            {
                ChainValidator validator = new ChainValidator();
                validator.SetCrlCertsPath(trustedCertsPath);
                validator.SetExtraCertsPath(systemCaPaths);
                validator.SetUseExtraCertificates(useSystemRoots);
                validator.SetValidationFlags(flags);
                validator.SetRevocationMode(revocationMode);
                validator.SetExpectedHost(validationTime ?? "");

                List<Certificate2> chain = PemTextCertificates(chainPem);
                if (chain.Count == 0) chain.Add(certificate);
                List<Certificate2> pool = new List<Certificate2>();
                if (!StringUtil._jEb(trustedCertsPath)) pool.AddRange(SplitPemCertificates(trustedCertsPath));
                if (!StringUtil._jEb(caCertsPath)) pool.AddRange(SplitPemCertificates(caCertsPath));
                if (!ExtendChainFromPool(chain, pool) && useSystemRoots)
                {
                    ExtendChainFromPool(chain, validator.LoadExtraCertificates());
                }
                int[] status = new int[1];
                result = validator.EvaluateChain(chain, status, message, null);
            }
            catch (System.Exception ex)
            {
                error[0] = "Error verifying certificate chain: " + NativeException._9NG(ex);
                result = 275;
            }
            return result;
        }

        private static List<Certificate2> PemTextCertificates(string text)
        {
            List<Certificate2> result = new List<Certificate2>();
            const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
            if (text == null) return result;
            for (int start = text.IndexOf(begin); start >= 0; start = text.IndexOf(begin, start + 1))
            {
                int stop = text.IndexOf(end, start);
                if (stop < 0) break;
                result.Add(new Certificate2(StringUtil.GetBytes(text.Substring(start, stop + end.Length - start))));
            }
            return result;
        }
    }
}

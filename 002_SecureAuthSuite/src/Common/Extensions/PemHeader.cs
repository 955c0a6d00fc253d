/*
 * Lists PEM label kinds; each member's Description holds the exact label text, such as CERTIFICATE
 * or RSA PRIVATE KEY, for that key or certificate type.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Extensions
{
    public enum PemHeader
    {
        [Description("CERTIFICATE REQUEST")]
        CertificateRequest,

        [Description("CERTIFICATE")]
        Certificate,

        [Description("PRIVATE KEY")]
        PrivateKey,

        [Description("RSA PRIVATE KEY")]
        RsaPrivateKey,

        [Description("RSA PUBLIC KEY")]
        RsaPublicKey,

        [Description("EC PRIVATE KEY")]
        EcPrivateKey
    }
}

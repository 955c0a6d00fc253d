/*
 * Certificate validity states, each with a readable Description sentence; INVALID is declared
 * first, so it is the default value 0.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    public enum CertificateStatus
    {
        [Description("Certificate is invalid")]
        INVALID,

        [Description("Certificate is valid")]
        VALID,

        [Description("Certificate is expired")]
        EXPIRED,

        [Description("Certificate is revoked")]
        REVOKED
    }
}

/*
 * Certificate states for display. They include EXPIRING, which CertificateStatus lacks, and have
 * no INVALID, so VALID is the default.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Mobile.Models
{
    public enum CertViewStatus
    {
        [Description("Certificate is valid")]
        VALID,

        [Description("Certificate is expired")]
        EXPIRED,

        [Description("Certificate is revoked")]
        REVOKED,

        [Description("Certificate is expiring")]
        EXPIRING
    }
}

/*
 * Certificate kinds (unknown, CA root, CA intermediate), each with a display Description; kUnknown
 * is the default.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    public enum CertType
    {
        [Description("Unknown")]
        kUnknown,

        [Description("CA Root")]
        kCARoot,

        [Description("CA Intermediate")]
        kCAIntermediate,
    }
}

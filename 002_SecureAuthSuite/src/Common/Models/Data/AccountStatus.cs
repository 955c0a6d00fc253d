/*
 * Account states; ACTIVE is the only member and carries a Description label.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    public enum AccountStatus
    {
        [Description("Active")]
        ACTIVE
    }
}

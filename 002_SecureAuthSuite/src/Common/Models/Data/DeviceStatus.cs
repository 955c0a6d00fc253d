/*
 * Device lifecycle states with display labels. Members take implicit values 0 through 8 in
 * declaration order, so UNAVAILABLE is the default and reordering members changes their numbers.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    public enum DeviceStatus
    {
        [Description("Unavailable")]
        UNAVAILABLE,

        [Description("Inactive")]
        INACTIVE,

        [Description("Pending")]
        PENDING,

        [Description("Approved")]
        APPROVED,

        [Description("Rejected")]
        REJECTED,

        [Description("Blocked")]
        BLOCKED,

        [Description("Active")]
        ACTIVE,

        [Description("Expired")]
        EXPIRED,

        [Description("Expiring")]
        EXPIRING
    }
}

/*
 * Service status codes numbered in sequence from 0 to 19; they are plain values, not bit flags, so
 * a status holds only one of them.
 */
namespace Core
{
    [ClassName("QualifiedServiceStatus")]
	public class QualifiedServiceStatus /* enum */
	{
		public const int
			Undefined = 0,
			Granted = 1,
			Withdrawn = 2,
			Recognised = 3,
			Revoked = 4,
			Expired = 5,
			Suspended = 6,
			Deprecated = 7,
			Accredited = 8,
			Supervised = 9,
			Pending = 10,
			Rejected = 11,
			Terminated = 12,
			Inactive = 13,
			Active = 14,
            Approved = 15,
            Denied = 16,
            Canceled = 17,
            Retired = 18,
            Replaced = 19;
    	}
}

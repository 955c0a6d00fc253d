// SBDateUtils' member the PDF document (Pdf/*) calls, absent from the unit's files.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static System.DateTime UTCTimeToLocalTime(System.DateTime Value)
		{
			return System.DateTime.SpecifyKind(Value, System.DateTimeKind.Utc).ToLocalTime();
		}
	}
}

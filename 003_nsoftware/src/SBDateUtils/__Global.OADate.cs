// Written from its caller (SBOTPCommon's time-based generator): a member of the SBDateUtils unit's absent __Global,
// additive to SBDateUtils/__Global.cs.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static System.DateTime DateTimeFromOADate(double Value)
		{
			return System.DateTime.FromOADate(Value);
		}
	}
}

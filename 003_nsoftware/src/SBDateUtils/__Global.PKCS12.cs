// Written from its callers (SBPKCS12's random seed, SBDomainKeys, SBCMS): a member of the SBDateUtils unit's absent __Global.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static double DateTimeToOADate(System.DateTime Value)
		{
			return Value.ToOADate();
		}
	}
}

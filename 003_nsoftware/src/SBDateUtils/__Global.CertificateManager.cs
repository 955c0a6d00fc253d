namespace SBDateUtils
{
	// Written from its caller (Core.CertificateEntry's default validity).
	public partial class __Global
	{
		public static System.DateTime DateTimeAddYears(System.DateTime Value, int Years)
		{
			return Value.AddYears(Years);
		}
	}
}

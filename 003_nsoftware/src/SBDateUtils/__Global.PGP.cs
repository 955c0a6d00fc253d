namespace SBDateUtils
{
	public partial class __Global
	{
		/// <summary>Value plus a number of days (v3 PGP key validity).</summary>
		public static System.DateTime DateTimeAddDays(System.DateTime Value, int Days)
		{
			return Value.AddDays(Days);
		}
	}
}

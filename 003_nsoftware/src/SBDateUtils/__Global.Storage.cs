namespace SBDateUtils
{
	// Written from its caller (CertificateStorage's engine, the "current certificates only" filter): -1, 0 or 1.
	public partial class __Global
	{
		public static int DateTimeCompare(System.DateTime A, System.DateTime B)
		{
			return System.DateTime.Compare(A, B);
		}
	}
}

using System;

// Written from their callers: the date parts the FTP server's LIST lines print.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static int DateTimeGetHour(DateTime Value)
		{
			return Value.Hour;
		}

		public static int DateTimeGetMinute(DateTime Value)
		{
			return Value.Minute;
		}
	}
}

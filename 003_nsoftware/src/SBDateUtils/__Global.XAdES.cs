// Written from the XAdES signer's callers: the current time in UTC.
using System;

namespace SBDateUtils
{
	public partial class __Global
	{
		public static DateTime UTCNow()
		{
			return DateTime.UtcNow;
		}
	}
}

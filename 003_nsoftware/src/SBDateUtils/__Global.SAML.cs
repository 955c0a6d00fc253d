// Written from its callers (the SAML assertion statement's default session end, one hour ahead).
using System;

namespace SBDateUtils
{
	public partial class __Global
	{
		public static DateTime DateTimeAddHours(DateTime Value, int Hours)
		{
			return Value.AddHours(Hours);
		}
	}
}

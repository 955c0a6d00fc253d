// Written from its callers: the XAdES handler of the XML signature engines (Core/XAdESSignatureHandler.cs)
// shifts the signing time by the configured zone offset and tests the validation moment for "not set".
using System;

namespace SBDateUtils
{
	public partial class __Global
	{
		public static DateTime DateTimeAddMinutes(DateTime Value, int Minutes)
		{
			return Value.AddMinutes(Minutes);
		}

		public static bool DateTimeEquals(DateTime A, DateTime B)
		{
			return A == B;
		}
	}
}

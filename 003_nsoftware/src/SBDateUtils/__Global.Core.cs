using System;
using System.Globalization;

// Written from their callers (Core.ProtectedItem, Core.CommonHelpers): members of the SBDateUtils unit's absent __Global,
// additive to SBDateUtils/__Global.cs.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static DateTime DateTimeClone(DateTime Value)
		{
			return Value;
		}

		/// <summary>Parses an RFC 822/2822 date ("Tue, 15 Nov 1994 08:12:31 GMT", "+hhmm" zones, optional weekday and
		/// seconds) into Result as UTC; false when the text is not one.</summary>
		public static bool RFC822TimeStringToUniversalTime(string Value, ref DateTime Result)
		{
			string s = (Value ?? "").Trim();
			int comma = s.IndexOf(',');
			if (comma >= 0) s = s.Substring(comma + 1).Trim();
			string[] p = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length < 4) return false;
			string zone = p.Length > 4 ? p[4] : "GMT";
			int offset;
			if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-') && int.TryParse(zone.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out offset))
				offset = (zone[0] == '-' ? -1 : 1) * (offset / 100 * 60 + offset % 100);
			else if (zone == "GMT" || zone == "UT" || zone == "UTC" || zone == "Z")
				offset = 0;
			else
				return false;
			DateTime d;
			string text = p[0] + " " + p[1] + " " + p[2] + " " + p[3];
			if (!DateTime.TryParseExact(text, new[] { "d MMM yyyy HH:mm:ss", "d MMM yyyy HH:mm", "d MMM yy HH:mm:ss", "d MMM yy HH:mm" },
				CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
				return false;
			Result = DateTime.SpecifyKind(d.AddMinutes(-offset), DateTimeKind.Utc);
			return true;
		}
	}
}

/*
 * Models a time-zone definition as plain strings: an identifier, standard and daylight sub-blocks
 * and the raw text it was read from. Read fills the fields from a parsed calendar tree through
 * fixed XPath queries, and ToIcs writes them back as a BEGIN/END VTIMEZONE block through
 * CalendarClient.WriteProperty. Reset, run by the constructor, defines the empty state that
 * HasData, FromObject and AreEqual all measure against. Version is kept and compared but neither
 * read nor written as iCalendar text.
 */
using System;

namespace CertificateTools {
	internal class TimeZoneComponent {

		private string tzid;
		private string version;
		private string lastModified;
		private string url;
		private string standardStart;
		private string standardRule;
		private string standardOffsetFrom;
		private string standardOffsetTo;
		private string standardName;
		private string daylightStart;
		private string daylightRule;
		private string daylightOffsetFrom;
		private string daylightOffsetTo;
		private string daylightName;
		/// <summary>
		/// Text captured from the VTIMEZONE node by Read; it counts toward HasData and equality but
		/// is not emitted by ToIcs.
		/// </summary>
		private string rawText;

		public TimeZoneComponent() {
			Reset();
		}
		
		/// <summary>
		/// Version is the one field with a non-empty default, "2.0"; everything else becomes an
		/// empty string.
		/// </summary>
		public void Reset() {
			tzid = "";
			version = "2.0";
			lastModified = "";
			url = "";
			standardStart = "";
			standardRule = "";
			standardOffsetFrom = "";
			standardOffsetTo = "";
			standardName = "";
			daylightStart = "";
			daylightRule = "";
			daylightOffsetFrom = "";
			daylightOffsetTo = "";
			daylightName = "";
			rawText = "";
		}
		
		/// <summary>
		/// Checks every field except version, which is never empty after Reset, so a freshly reset
		/// component reports no data. Setting only url or rawText still makes this true, even
		/// though ToIcs writes neither.
		/// </summary>
		internal bool HasData() {
			return (tzid.Length > 0 || lastModified.Length > 0 || url.Length > 0
				|| rawText.Length > 0 || standardStart.Length > 0 || standardRule.Length > 0
				|| standardOffsetFrom.Length > 0 || standardOffsetTo.Length > 0 || standardName.Length > 0
				|| daylightStart.Length > 0 || daylightRule.Length > 0 || daylightName.Length > 0
				|| daylightOffsetTo.Length > 0 || daylightOffsetFrom.Length > 0);
		}
		
		/// <summary>
		/// Returns an empty string rather than an empty VTIMEZONE block when HasData is false.
		/// </summary>
		public string ToIcs() {
			if (!HasData())
				return "";

			TextBuffer o = new TextBuffer();
			CalendarClient.WriteProperty(o, "BEGIN", "VTIMEZONE");
			// TZID and LAST-MODIFIED are passed on even when empty; whether an empty value
			// produces output is left to WriteProperty.
			CalendarClient.WriteProperty(o, "TZID", tzid);
			CalendarClient.WriteProperty(o, "LAST-MODIFIED", lastModified);
			// The STANDARD sub-block is written only when at least one of its five fields is
			// non-empty; for example a component with just tzid set produces the VTIMEZONE wrapper
			// and its top-level properties with no sub-blocks.
			if (standardStart.Length > 0 || standardRule.Length > 0 || standardOffsetFrom.Length > 0 || standardOffsetTo.Length > 0 || standardName.Length > 0) {
				CalendarClient.WriteProperty(o, "BEGIN", "STANDARD");
				CalendarClient.WriteProperty(o, "DTSTART", standardStart);
				CalendarClient.WriteProperty(o, "RRULE", standardRule);
				CalendarClient.WriteProperty(o, "TZOFFSETFROM", standardOffsetFrom);
				CalendarClient.WriteProperty(o, "TZOFFSETTO", standardOffsetTo);
				CalendarClient.WriteProperty(o, "TZNAME", standardName);
				CalendarClient.WriteProperty(o, "END", "STANDARD");
			}
			// Same rule for DAYLIGHT, checked independently, so either sub-block can appear
			// without the other.
			if (daylightStart.Length > 0 || daylightRule.Length > 0 || daylightOffsetFrom.Length > 0 || daylightOffsetTo.Length > 0 || daylightName.Length > 0) {
				CalendarClient.WriteProperty(o, "BEGIN", "DAYLIGHT");
				CalendarClient.WriteProperty(o, "DTSTART", daylightStart);
				CalendarClient.WriteProperty(o, "RRULE", daylightRule);
				CalendarClient.WriteProperty(o, "TZOFFSETFROM", daylightOffsetFrom);
				CalendarClient.WriteProperty(o, "TZOFFSETTO", daylightOffsetTo);
				CalendarClient.WriteProperty(o, "TZNAME", daylightName);
				CalendarClient.WriteProperty(o, "END", "DAYLIGHT");
			}

			CalendarClient.WriteProperty(o, "END", "VTIMEZONE");
			return o.GetText();
		}
		
		/// <summary>
		/// If the tree has no /VCALENDAR/VTIMEZONE match the method returns with every field
		/// unchanged. Otherwise each field except version is overwritten, so values from an earlier
		/// Read or from setters do not survive.
		/// </summary>
		public void Read(XmlParser o) {
			XmlQueryEvaluator evaluator = new XmlQueryEvaluator();

			if (!o.HasXPathMatch("/VCALENDAR/VTIMEZONE"))
				return;

			// Raw text is taken right after this call on the VTIMEZONE path and before any of the
			// field queries.
			o.ValidateXPath("/VCALENDAR/VTIMEZONE");
			rawText = o.GetNodeStartText();
			tzid = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/TZID");
			lastModified = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
			url = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/URL");
			standardStart = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
			standardRule = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
			standardOffsetFrom = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
			standardOffsetTo = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
			standardName = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
			daylightStart = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
			daylightRule = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
			daylightOffsetFrom = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
			daylightOffsetTo = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
			daylightName = evaluator.GetNodeText(o, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
		}

		public void SetTzid(string value) {
			tzid = value;
		}
		public void SetVersion(string value) {
			version = value;
		}
		public void SetLastModified(string value) {
			lastModified = value;
		}
		public void SetUrl(string value) {
			url = value;
		}
		public void SetStandardStart(string value) {
			standardStart = value;
		}
		public void SetStandardRule(string value) {
			standardRule = value;
		}
		public void SetStandardOffsetFrom(string value) {
			standardOffsetFrom = value;
		}
		public void SetStandardOffsetTo(string value) {
			standardOffsetTo = value;
		}
		public void SetStandardName(string value) {
			standardName = value;
		}
		public void SetDaylightStart(string value) {
			daylightStart = value;
		}
		public void SetDaylightRule(string value) {
			daylightRule = value;
		}
		public void SetDaylightOffsetFrom(string value) {
			daylightOffsetFrom = value;
		}
		public void SetDaylightOffsetTo(string value) {
			daylightOffsetTo = value;
		}
		public void SetDaylightName(string value) {
			daylightName = value;
		}
		public void SetRawText(string value) {
			rawText = value;
		}
		
		public string GetTzid() {
			return tzid;
		}
		public string GetVersion() {
			return version;
		}
		public string GetLastModified() {
			return lastModified;
		}
		public string GetUrl() {
			return url;
		}
		public string GetStandardStart() {
			return standardStart;
		}
		public string GetStandardRule() {
			return standardRule;
		}
		public string GetStandardOffsetFrom() {
			return standardOffsetFrom;
		}
		public string GetStandardOffsetTo() {
			return standardOffsetTo;
		}
		public string GetStandardName() {
			return standardName;
		}
		public string GetDaylightStart() {
			return daylightStart;
		}
		public string GetDaylightRule() {
			return daylightRule;
		}
		public string GetDaylightOffsetFrom() {
			return daylightOffsetFrom;
		}
		public string GetDaylightOffsetTo() {
			return daylightOffsetTo;
		}
		public string GetDaylightName() {
			return daylightName;
		}
		public string GetRawText() {
			return rawText;
		}
		
		/// <summary>
		/// Shallow copy; since every field is a string, the clone can be changed through setters
		/// without affecting the original.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
		/// <summary>
		/// Null gives null, a non-TimeZoneComponent object gives a reset instance with version
		/// "2.0", and a TimeZoneComponent gives a copy of all fifteen fields.
		/// </summary>
		public static TimeZoneComponent FromObject(object a) {
			if (a == null)
				return null;

			TimeZoneComponent ob = new TimeZoneComponent();
			
			if (a is TimeZoneComponent) {
				TimeZoneComponent b = (TimeZoneComponent) a;
				ob.tzid = b.tzid;
				ob.version = b.version;
				ob.lastModified = b.lastModified;
				ob.url = b.url;
				ob.standardStart = b.standardStart;
				ob.standardRule = b.standardRule;
				ob.standardOffsetFrom = b.standardOffsetFrom;
				ob.standardOffsetTo = b.standardOffsetTo;
				ob.standardName = b.standardName;
				ob.daylightStart = b.daylightStart;
				ob.daylightRule = b.daylightRule;
				ob.daylightOffsetFrom = b.daylightOffsetFrom;
				ob.daylightOffsetTo = b.daylightOffsetTo;
				ob.daylightName = b.daylightName;
				ob.rawText = b.rawText;
			}
			
			return ob;
		}
		/// <summary>
		/// A null argument stands for a reset instance, so AreEqual(null, x) is true only if x has
		/// version "2.0" and every other field empty. All fifteen fields are compared
		/// case-sensitively, including version and rawText, so two components with the same
		/// time-zone data but different raw text are unequal.
		/// </summary>
		public static bool AreEqual(object obj1, object obj2) {
			TimeZoneComponent a = obj1 == null ? new TimeZoneComponent() : (TimeZoneComponent) obj1;
			TimeZoneComponent b = obj2 == null ? new TimeZoneComponent() : (TimeZoneComponent) obj2;
			return a.tzid.Equals(b.tzid)
				&& a.version.Equals(b.version)
				&& a.lastModified.Equals(b.lastModified)
				&& a.url.Equals(b.url)
				&& a.standardStart.Equals(b.standardStart)
				&& a.standardRule.Equals(b.standardRule)
				&& a.standardOffsetFrom.Equals(b.standardOffsetFrom)
				&& a.standardOffsetTo.Equals(b.standardOffsetTo)
				&& a.standardName.Equals(b.standardName)
				&& a.daylightStart.Equals(b.daylightStart)
				&& a.daylightRule.Equals(b.daylightRule)
				&& a.daylightOffsetFrom.Equals(b.daylightOffsetFrom)
				&& a.daylightOffsetTo.Equals(b.daylightOffsetTo)
				&& a.daylightName.Equals(b.daylightName)
				&& a.rawText.Equals(b.rawText)
				;
		}
	}
}

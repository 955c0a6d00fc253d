using System;
using System.Security;
using ipworks;

namespace ipw240P {
    /// <summary>
    /// A single VTIMEZONE block with at most one STANDARD and one DAYLIGHT section, read by b and
    /// written by Tx.
    /// </summary>
    internal sealed class MQo {
	/** VTIMEZONE TZID. */
	private String tzid;

	/** Version, reset to 2.0. */
	private String version;

	/** VTIMEZONE information. Represents the date
	    and time at which the timezone settings
	    were last modified. */
	private String lastModified;

	/** VTIMEZONE URL. */
	private String url;

	/** STANDARD DTSTART. */
	private String standardStart;

	/** STANDARD RRULE. */
	private String standardRule;

	/** STANDARD TZOFFSETFROM. */
	private String standardOffsetFrom;

	/** STANDARD TZOFFSETTO. */
	private String standardOffsetTo;

	/** STANDARD TZNAME. */
	private String standardName;

	/** DAYLIGHT DTSTART. */
	private String daylightStart;

	/** DAYLIGHT RRULE. */
	private String daylightRule;

	/** DAYLIGHT TZOFFSETFROM. */
	private String daylightOffsetFrom;

	/** DAYLIGHT TZOFFSETTO. */
	private String daylightOffsetTo;

	/** DAYLIGHT TZNAME. */
	private String daylightName;

	/** Raw VTIMEZONE text as parsed. */
	private String rawText;

	/** Constructor. */
	public MQo() {
	    this.TS();
	}

	/** Clear the current contents. */
	public void TS() {
	    this.tzid = "";
	    this.version = "2.0";
	    this.lastModified = "";
	    this.url = "";
	    this.standardStart = "";
	    this.standardRule = "";
	    this.standardOffsetFrom = "";
	    this.standardOffsetTo = "";
	    this.standardName = "";
	    this.daylightStart = "";
	    this.daylightRule = "";
	    this.daylightOffsetFrom = "";
	    this.daylightOffsetTo = "";
	    this.daylightName = "";
	    this.rawText = "";
	}

	/** Determine if there is any meaningful data. */
	internal bool TO() {
	    // Returns true when any field other than version holds text. Version alone does not count,
	    // because a reset always sets it to "2.0". The extra check on daylightOffsetFrom is needed
	    // because the grouped test leaves that field out.
	    return !(this.tzid.Length <= 0 && this.lastModified.Length <= 0 && this.url.Length <= 0 && this.rawText.Length <= 0 &&
		     this.standardStart.Length <= 0 && this.standardRule.Length <= 0 && this.standardOffsetFrom.Length <= 0 &&
		     this.standardOffsetTo.Length <= 0 && this.standardName.Length <= 0 && this.daylightStart.Length <= 0 &&
		     this.daylightRule.Length <= 0 && this.daylightName.Length <= 0 && this.daylightOffsetTo.Length <= 0) ||
		this.daylightOffsetFrom.Length > 0;
	}

	/** Print all of the header data. */
	public String Tx() {
	    // With no data, the result is empty rather than a bare BEGIN/END pair.
	    if (!this.TO())
		return "";

	    euH headerText = new euH();

	    MQF.w(headerText, "BEGIN", "VTIMEZONE");
	    MQF.w(headerText, "TZID", this.tzid);
	    MQF.w(headerText, "LAST-MODIFIED", this.lastModified);
	    // A sub-block is written only when at least one of its five fields is set. The URL and the
	    // raw text are never written out.
	    if (this.standardStart.Length > 0 || this.standardRule.Length > 0 || this.standardOffsetFrom.Length > 0 ||
		this.standardOffsetTo.Length > 0 || this.standardName.Length > 0) {
		MQF.w(headerText, "BEGIN", "STANDARD");
		MQF.w(headerText, "DTSTART", this.standardStart);
		MQF.w(headerText, "RRULE", this.standardRule);
		MQF.w(headerText, "TZOFFSETFROM", this.standardOffsetFrom);
		MQF.w(headerText, "TZOFFSETTO", this.standardOffsetTo);
		MQF.w(headerText, "TZNAME", this.standardName);
		MQF.w(headerText, "END", "STANDARD");
	    }
	    if (this.daylightStart.Length > 0 || this.daylightRule.Length > 0 || this.daylightOffsetFrom.Length > 0 ||
		this.daylightOffsetTo.Length > 0 || this.daylightName.Length > 0) {
		MQF.w(headerText, "BEGIN", "DAYLIGHT");
		MQF.w(headerText, "DTSTART", this.daylightStart);
		MQF.w(headerText, "RRULE", this.daylightRule);
		MQF.w(headerText, "TZOFFSETFROM", this.daylightOffsetFrom);
		MQF.w(headerText, "TZOFFSETTO", this.daylightOffsetTo);
		MQF.w(headerText, "TZNAME", this.daylightName);
		MQF.w(headerText, "END", "DAYLIGHT");
	    }
	    MQF.w(headerText, "END", "VTIMEZONE");

	    return headerText.vT();
	}

	/** Parse out all of the header data. */
	public void b(MIy e) {
	    // Leaves every field as it was when the calendar has no VTIMEZONE, so earlier values are
	    // not cleared.
	    MLF parser = new MLF();

	    if (!e.GQ("/VCALENDAR/VTIMEZONE"))
		return;

	    e.GC("/VCALENDAR/VTIMEZONE");

	    // Keeps the raw block text so it takes part in equality and in the data check, even though
	    // Tx never emits it.
	    this.rawText = e.LH();

	    this.tzid = parser.X(e, "/VCALENDAR/VTIMEZONE/TZID");
	    this.lastModified = parser.X(e, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
	    this.url = parser.X(e, "/VCALENDAR/VTIMEZONE/URL");
	    this.standardStart = parser.X(e, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
	    this.standardRule = parser.X(e, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
	    this.standardOffsetFrom = parser.X(e, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
	    this.standardOffsetTo = parser.X(e, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
	    this.standardName = parser.X(e, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
	    this.daylightStart = parser.X(e, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
	    this.daylightRule = parser.X(e, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
	    this.daylightOffsetFrom = parser.X(e, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
	    this.daylightOffsetTo = parser.X(e, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
	    this.daylightName = parser.X(e, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
	}

	/** Set the TZID. */
	public void J(String v) {
	    this.tzid = v;
	}

	/** Set the last modification time. */
	public void w(String v) {
	    this.lastModified = v;
	}

	/** Set the URL. */
	public void V(String v) {
	    this.url = v;
	}

	/** Set the standard start. */
	public void X(String v) {
	    this.standardStart = v;
	}

	/** Set the standard rule. */
	public void m(String v) {
	    this.standardRule = v;
	}

	/** Set the standard offset from. */
	public void k(String v) {
	    this.standardOffsetFrom = v;
	}

	/** Set the standard offset to. */
	public void P(String v) {
	    this.standardOffsetTo = v;
	}

	/** Set the standard name. */
	public void t(String v) {
	    this.standardName = v;
	}

	/** Set the daylight start. */
	public void u(String v) {
	    this.daylightStart = v;
	}

	/** Set the daylight rule. */
	public void Y(String v) {
	    this.daylightRule = v;
	}

	/** Set the daylight offset from. */
	public void Cb(String v) {
	    this.daylightOffsetFrom = v;
	}

	/** Set the daylight offset to. */
	public void CJ(String v) {
	    this.daylightOffsetTo = v;
	}

	/** Set the daylight name. */
	public void Cw(String v) {
	    this.daylightName = v;
	}

	/** Return the TZID. */
	public String Tv() {
	    return this.tzid;
	}

	/** Return the last modification time. */
	public String TH() {
	    return this.lastModified;
	}

	/** Return the URL. */
	public String TG() {
	    return this.url;
	}

	/** Return the standard start. */
	public String Tr() {
	    return this.standardStart;
	}

	/** Return the standard rule. */
	public String Ta() {
	    return this.standardRule;
	}

	/** Return the standard offset from. */
	public String Tf() {
	    return this.standardOffsetFrom;
	}

	/** Return the standard offset to. */
	public String TI() {
	    return this.standardOffsetTo;
	}

	/** Return the standard name. */
	public String TK() {
	    return this.standardName;
	}

	/** Return the daylight start. */
	public String TL() {
	    return this.daylightStart;
	}

	/** Return the daylight rule. */
	public String TZ() {
	    return this.daylightRule;
	}

	/** Return the daylight offset from. */
	public String WU() {
	    return this.daylightOffsetFrom;
	}

	/** Return the daylight offset to. */
	public String Wj() {
	    return this.daylightOffsetTo;
	}

	/** Return the daylight name. */
	public String WM() {
	    return this.daylightName;
	}

	public Object WN() {
	    return MemberwiseClone();
	}

	/** 
	 * This method returns a EntryTimezone that contains the information
	 *  of the EntryTimezone provided.
	 *
	 * @parm e EntryTimezone
	 * @return EntryTimezone returned EntryTimezone, null is returned is no EntryTimezone provided.
	 */
	public static MQo CV(Object obj) {
	    // A null argument gives null, and an object of another type gives a freshly reset instance
	    // with version "2.0". The copy includes version and rawText, so V treats it as equal to
	    // the source.
	    if (obj == null) return null;
	    MQo tmp = new MQo();
	    if (obj is MQo) {
		MQo val = (MQo)obj;
		tmp.tzid = val.tzid;
				    tmp.version = val.version;
				    tmp.lastModified = val.lastModified;
				    tmp.url = val.url;
				    tmp.standardStart = val.standardStart;
				    tmp.standardRule = val.standardRule;
				    tmp.standardOffsetFrom = val.standardOffsetFrom;
				    tmp.standardOffsetTo = val.standardOffsetTo;
				    tmp.standardName = val.standardName;
				    tmp.daylightStart = val.daylightStart;
				    tmp.daylightRule = val.daylightRule;
				    tmp.daylightOffsetFrom = val.daylightOffsetFrom;
				    tmp.daylightOffsetTo = val.daylightOffsetTo;
				    tmp.daylightName = val.daylightName;
				    tmp.rawText = val.rawText;

	    }
	    return tmp;
	}

	/** 
	 * Compare two EntryTimezones to see if they are the same.  Two EntryTimezones
	 * are equal if all of their fields are the same.
	 *
	 * @parm x EntryTimezone
	 * @parm y EntryTimezone
	 * @return bool true if the EntryTimezonees are the same, false otherwise.
	 */
	public static bool V(Object x, Object y) {
	    // Null on either side stands for a reset instance. Because rawText is compared too, a
	    // parsed zone and a hand-built one with the same fields can be unequal.
	    MQo x_ = (x == null) ? new MQo() : (MQo)x;
	    MQo y_ = (y == null) ? new MQo() : (MQo)y;
	    return (x_.tzid.Equals(y_.tzid) && x_.version.Equals(y_.version)
		    && x_.lastModified.Equals(y_.lastModified) && x_.url.Equals(y_.url)
		    && x_.standardStart.Equals(y_.standardStart) && x_.standardRule.Equals(y_.standardRule) &&
		    x_.standardOffsetFrom.Equals(y_.standardOffsetFrom) && x_.standardOffsetTo.Equals(y_.standardOffsetTo) &&
		    x_.standardName.Equals(y_.standardName) && x_.daylightStart.Equals(y_.daylightStart) &&
		    x_.daylightRule.Equals(y_.daylightRule) && x_.daylightOffsetFrom.Equals(y_.daylightOffsetFrom) &&
		    x_.daylightOffsetTo.Equals(y_.daylightOffsetTo) && x_.daylightName.Equals(y_.daylightName) &&
		    x_.rawText.Equals(y_.rawText));
	}
    }
}

/*
 * Holds the fields of one calendar alarm (VALARM), fills them from an XML document through Load,
 * and writes them back as iCalendar text through ToICalString. The action is an integer code: 0
 * none, 1 audio, 2 display, 3 email. Load turns the ACTION text into that code, and ToICalString
 * uses the code to pick which properties to write. ToICalString returns an empty string when the
 * action is 0, and otherwise checks the trigger and the duration/repeat pairing before writing.
 * FromObject, ValueEquals and Clone copy or compare the nine fields one by one.
 */
#pragma warning disable 1591

using System;
using nsoftware.Async;
using nsoftware.IPWorks;
using TlsHandshake;

namespace TlsHandshake {
	internal class CalendarAlarm {
		// Attributes from the VALARM component
		private string attachment;
		private string formatType;
		private string duration;
		private string description;
		private string attendee;
		private string summary;
		private string trigger;
		private int action;
		private int repeat;

		private const int ActionNone = 0;    // ActionTypes
		private const int ActionAudio = 1;
		private const int ActionDisplay = 2;
		private const int ActionEmail = 3;
		private const int ActionProcedure = 4;

		/// <summary>
		/// Reset makes every string field empty rather than null, so the Length checks in
		/// ToICalString and the Equals calls in ValueEquals work on a fresh instance.
		/// </summary>
		public CalendarAlarm() {
			Reset(); 
		}

		/// <summary>
		/// Reset runs first so the other fields are empty. SetAction then validates the code, so an
		/// action outside 0 to 3 throws from this constructor.
		/// </summary>
		public CalendarAlarm(string trigger, int action) {
			Reset(); 
			SetTrigger(trigger);
			SetAction(action);
		}

		/// <summary>
		/// Action 0 means no alarm, so after Reset ToICalString returns an empty string.
		/// </summary>
		public void Reset() {
			attachment = ""; 
			formatType = ""; 
			duration = ""; 
			description = ""; 
			attendee = ""; 
			summary = ""; 
			trigger = "";
			action = 0; 
			repeat = 0; 
		}

		public void SetAction(int value) {
			// Only 0 to 3 are accepted, which matches the codes that Load assigns. A negative
			// value or 4 and above throws error 222.
			if (value < 0 || value >= 4) throw new MailException(222, "Invalid value for AlarmAction.");
			action = value;
		}

		public void SetAttachment(string value) {
			attachment = value;
		}

		public void SetFormatType(string value) {
			formatType = value;
		}

		public void SetDuration(string value) {
			duration = value;
		}

		public void SetDescription(string value) {
			description = value;
		}

		public void SetAttendee(string value) {
			attendee = value;
		}

		public void SetSummary(string value) {
			summary = value;
		}

		public void SetTrigger(string value) {
			trigger = value;
		}

		public void SetRepeat(int value) {
			repeat = value;
		}

		public int GetAction() {
			return action;
		}

		public string GetAttachment() {
			return attachment;
		}

		public string GetFormatType() {
			return formatType;
		}

		public string GetDuration() {
			return duration;
		}

		public string GetDescription() {
			return description;
		}

		public string GetAttendee() {
			return attendee;
		}

		public string GetSummary() {
			return summary;
		}

		public string GetTrigger() {
			return trigger;
		}

		public int GetRepeat() {
			return repeat;
		}

		/// <summary>
		/// ACTION is read first but applied last. The REPEAT text goes through reader._BYB because
		/// SetRepeat takes an int.
		/// </summary>
		public void Load(DocumentLoader document, string path) {
			XPathHelper reader = new XPathHelper();
			string text = reader._eSI(document, path, "/ACTION");

			SetDuration(reader._eSI(document, path, "/DURATION"));
			SetDescription(reader._eSI(document, path, "/DESCRIPTION"));
			SetAttendee(reader._eSI(document, path, "/ATTENDEE"));
			SetSummary(reader._eSI(document, path, "/SUMMARY"));
			SetTrigger(reader._eSI(document, path, "/TRIGGER"));
			SetAttachment(reader._eSI(document, path, "/ATTACH"));
			SetRepeat(reader._BYB(reader._eSI(document, path, "/REPEAT")));

			// The match is exact and case-sensitive. Any other text, including an empty string,
			// gives action 0, so ToICalString would write nothing for this alarm.
			if (text.Equals("AUDIO"))
				SetAction(1);
			else if (text.Equals("DISPLAY"))
				SetAction(2);
			else if (text.Equals("EMAIL"))
				SetAction(3);
			else
				SetAction(0);

			// FMTTYPE is read as an attribute after ValidateXPath selects the ATTACH path. If
			// either call throws MailException, the exception is caught and ignored, and
			// formatType keeps whatever value it had before.
			text = path+"/ATTACH";
			try {
				document.ValidateXPath(text);
				SetFormatType(document.GetAttributeValueByName("FMTTYPE"));
			}
			catch (MailException) {}

		}

		public string ToICalString() {
			TextBuffer buffer = new TextBuffer();

			// The action check comes before validation, so an alarm with action 0 returns an empty
			// string even when it has no trigger.
			if (GetAction() == 0)
				return "";
			if (trigger.Length == 0)
				throw new MailException(702, "A Trigger is required for each alarm.");
			// Duration and repeat must both be set or both be empty. For example, duration "PT15M"
			// with repeat 0 throws 703, "" with repeat 2 throws 703, and "" with 0 passes.
			if (duration.Length>0 && repeat == 0)
				throw new MailException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
			if (duration.Length==0 && repeat>0)
				throw new MailException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");

			// These parameters go only on the ATTACHMENT lines for audio and email alarms.
			string parameters = "";
			if (GetFormatType().Length > 0)
				parameters = "FMTTYPE=" + GetFormatType().Trim();
			
			// Lines are written in this order: BEGIN, TRIGGER, DURATION, REPEAT, the lines for the
			// action, then END.
			CalDAVEngine._CuD(buffer, "BEGIN", "VALARM");
			CalDAVEngine._CuD(buffer, "TRIGGER", GetTrigger());
			CalDAVEngine._CuD(buffer, "DURATION", GetDuration());
			CalDAVEngine._CGj(buffer, "REPEAT", GetRepeat());

			switch (GetAction()) {
				case 1:  // Audio
					CalDAVEngine._CuD(buffer, "ACTION", "AUDIO");
					CalDAVEngine._KMG(buffer, "ATTACHMENT", GetAttachment(), parameters);
					break;
				case 2:  // Display
					CalDAVEngine._CuD(buffer, "ACTION", "DISPLAY");
					CalDAVEngine._CuD(buffer, "DESCRIPTION", GetDescription());
					break;
				case 3:  // E-mail
					CalDAVEngine._CuD(buffer, "ACTION", "EMAIL");
					CalDAVEngine._CuD(buffer, "SUMMARY", GetSummary());
					CalDAVEngine._CuD(buffer, "DESCRIPTION", GetDescription());
					CalDAVEngine._CuD(buffer, "ATTENDEE", GetAttendee());
					CalDAVEngine._KMG(buffer, "ATTACHMENT", GetAttachment(), parameters);
					break;
				// Action 0 has already returned, so this throws only for a code outside 1 to 3.
				default:
					throw new MailException(222, "Invalid action encountered when building an alarm.");
			}
			
			CalDAVEngine._CuD(buffer, "END", "VALARM");

			return buffer._3aF();
		}

		/// <summary>
		/// All fields are strings or ints, so the shallow copy shares no mutable state with the
		/// original.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Null returns null. A non-null object of another type returns a new empty alarm instead
		/// of failing. Fields are copied directly, so SetAction's range check is not applied.
		/// </summary>
		public static CalendarAlarm FromObject(object source) {
			if (source == null)
				return null;
			CalendarAlarm result = new CalendarAlarm();

			if (source is CalendarAlarm) {
				CalendarAlarm other = (CalendarAlarm) (source);
				result.attachment = other.attachment;
				result.formatType = other.formatType;
				result.duration = other.duration;
				result.description = other.description;
				result.attendee = other.attendee;
				result.summary = other.summary;
				result.trigger = other.trigger;
				result.action = other.action;
				result.repeat = other.repeat;
			}
			return result;
		}

		/// <summary>
		/// A null argument counts as a freshly reset alarm, so null equals an empty alarm. A
		/// non-null argument of another type makes the cast throw InvalidCastException. Strings are
		/// compared ordinally and case-sensitively.
		/// </summary>
		public static bool ValueEquals(object first, object second) {
			CalendarAlarm left = (first==null) ? new CalendarAlarm() : (CalendarAlarm) first;
			CalendarAlarm right = (second==null) ? new CalendarAlarm() : (CalendarAlarm) second;
			return (left.attachment.Equals(right.attachment)) 
				&& (left.formatType.Equals(right.formatType))
				&& (left.duration.Equals(right.duration))
				&& (left.description.Equals(right.description))
				&& (left.attendee.Equals(right.attendee))
				&& (left.summary.Equals(right.summary))
				&& (left.trigger.Equals(right.trigger))
				&& (left.action == right.action)
				&& (left.repeat == right.repeat);
		}
	}
}
#pragma warning restore 1591

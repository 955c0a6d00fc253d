using System;
using nsoftware.async;

namespace ipw240P {
using static MIt;

internal sealed class VAlarm {
	private string attachment;
	private string format; //format for the attachment
	private string duration; //duration of the alarm
	private string description; //description of the alarm event
	private string attendee; //email address for email alarm
	private string summary; //summary for email alarm
	private string trigger; //trigger date or relative duration before event

	public VAlarm() {
		Reset();
	}

	/// <summary>
	/// Creates a new instance of VAlarm.
	/// </summary>
	/// <param name="alarmTrigger">a trigger as defined by rfc 5545</param>
	/// <param name="alarmAction">a valid alarm action, as defined by rfc 5545</param>
	public VAlarm(string alarmTrigger, int alarmAction) {
		Reset();
		SetTrigger(alarmTrigger);
		this.SetAction(alarmAction);
	}

	public void Reset() {
		attachment = "";
		this.format = "";
		duration = "";
		description = "";
		attendee = "";
		summary = "";
		trigger = "";
		action = 0;
		repeat = 0;
	}

	/// <summary>
	/// Alarm action for the alarm.
	/// </summary>
	/// <param name="value">an alarm action, as defined by rfc 5545</param>
	public void SetAction(int value) {
		if (value < 0 || !(value < 4)) throw new euS(222, "Invalid value for AlarmAction.");
		action = value;
	}

	/// <summary>
	/// Attachment for display and audio alarms.
	/// </summary>
	/// <param name="value">a URI</param>
	public void SetAttachment(string value) {
		attachment = value;
	}

	/// <summary>
	/// Format for the attachment if attaching a file.
	/// </summary>
	/// <param name="value">the mime type of the attachment</param>
	public void SetFormat(string value) {
		this.format = value;
	}

	/// <summary>
	/// Duration of the alarm.
	/// </summary>
	/// <param name="value">the duration as defined by rfc 5545</param>
	public void SetDuration(string value) {
		duration = value;
	}

	/// <summary>
	/// Descriptive text for the alarm.
	/// </summary>
	/// <param name="value">a text description</param>
	public void SetDescription(string value) {
		description = value;
	}

	/// <summary>
	/// Email alarm attendee.
	/// </summary>
	/// <param name="value">an email address</param>
	public void SetAttendee(string value) {
		attendee = value;
	}

	/// <summary>
	/// Email alarm summary - The subject line of the email, should <b>not</b> be longer then 255 bytes.
	/// </summary>
	/// <param name="value">a string</param>
	public void SetSummary(string value) {
		summary = value;
	}

	/// <summary>
	/// The time when the alarm is triggered.
	/// </summary>
	/// <param name="value">the calendar time of the alarm trigger</param>
	public void SetTrigger(string value) {
		trigger = value;
	}

	/// <summary>
	/// Repeat count for time between alarms.
	/// </summary>
	/// <param name="value">the number of times the alarm repeats</param>
	public void SetRepeat(int value) {
		repeat = value;
	}

	private int action = 0;
	private int repeat = 0;

	/// <returns>the action for the alarm</returns>
	public int GetAction() {
		return action;
	}

	/// <returns>the attachment, if any, for a display or audio alarm</returns>
	public string GetAttachment() {
		return attachment;
	}

	/// <returns>the format of the attachment for the alarm</returns>
	public string GetFormat() {
		return this.format;
	}

	/// <returns>the duration of the alarm</returns>
	public string GetDuration() {
		return duration;
	}

	/// <returns>the description for the alarm</returns>
	public string GetDescription() {
		return description;
	}

	/// <returns>an email address, if any, for an email alarm</returns>
	public string GetAttendee() {
		return attendee;
	}

	/// <returns>any summary information for an email alarm</returns>
	public string GetSummary() {
		return summary;
	}

	/// <returns>the trigger for the alarm if any</returns>
	public string GetTrigger() {
		return trigger;
	}

	/// <returns>the number of times the alarm repeats</returns>
	public int GetRepeat() {
		return repeat;
	}

	public void Parse(MIy reader, string path) {
		MLF parser = new MLF();
		string item = parser.o(reader, path, "/ACTION");
		SetDuration(parser.o(reader, path, "/DURATION"));
		this.SetDescription(parser.o(reader, path, "/DESCRIPTION"));
		SetAttendee(parser.o(reader, path, "/ATTENDEE"));
		this.SetSummary(parser.o(reader, path, "/SUMMARY"));
		SetTrigger(parser.o(reader, path, "/TRIGGER"));
		this.SetAttachment(parser.o(reader, path, "/ATTACH"));
		this.SetRepeat(parser.F(parser.o(reader, path, "/REPEAT")));
		if (item.Equals("AUDIO")) this.SetAction(1);
		else if (item.Equals("DISPLAY")) this.SetAction(2);
		else if (item.Equals("EMAIL")) this.SetAction(3);
		else this.SetAction(0);

		item = path + "/ATTACH";
		try {
			reader.GC(item);
			this.SetFormat(reader.HO("FMTTYPE"));
		}
		catch (euS) {
		}
	}

	/// <summary>
	/// Builds the VAlarm.
	/// </summary>
	public string Build() {
		euH output = new euH();
		if (this.GetAction() == 0) return "";
		else {
			if (trigger.Length == 0) throw new euS(702, "A Trigger is required for each alarm.");
			if (duration.Length > 0 && repeat == 0) throw new euS(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
			if (duration.Length == 0 && repeat > 0) throw new euS(703, "Alarm Duration and Repeat must both have a value, or both be 0.");

			string parameters = "";
			if (GetFormat().Length > 0) parameters = "FMTTYPE=" + GetFormat().Trim();
			MQF.w(output, "BEGIN", "VALARM");
			MQF.w(output, "TRIGGER", GetTrigger());
			MQF.w(output, "DURATION", this.GetDuration());
			MQF.i(output, "REPEAT", GetRepeat());

			switch (this.GetAction()) {
				case 1:
					MQF.w(output, "ACTION", "AUDIO");
					MQF.m(output, "ATTACH", GetAttachment(), parameters);
					break;
				case 2:
					MQF.w(output, "ACTION", "DISPLAY");
					MQF.w(output, "DESCRIPTION", GetDescription());
					break;
				case 3:
					MQF.w(output, "ACTION", "EMAIL");
					MQF.w(output, "SUMMARY", this.GetSummary());
					MQF.w(output, "DESCRIPTION", GetDescription());
					MQF.w(output, "ATTENDEE", GetAttendee());
					MQF.m(output, "ATTACH", GetAttachment(), parameters);
					break;
				default:
					throw new euS(222, "Invalid action encountered when building an alarm.");
			}
			MQF.w(output, "END", "VALARM");
			return output.vT();
		}
	}

	public object Clone() {
		return MemberwiseClone();
	}

	/// <param name="source">VAlarm object to copy</param>
	/// <returns>a copy of the VAlarm object</returns>
	public static VAlarm Copy(object source) {
		if (source == null) return null;
		else {
			VAlarm copy = new VAlarm();
			if (source is VAlarm) {
				VAlarm alarm = (VAlarm)source;
				copy.attachment = alarm.attachment;
				copy.format = alarm.format;
				copy.duration = alarm.duration;
				copy.description = alarm.description;
				copy.attendee = alarm.attendee;
				copy.summary = alarm.summary;
				copy.trigger = alarm.trigger;
				copy.action = alarm.action;
				copy.repeat = alarm.repeat;
			}
			return copy;
		}
	}

	/// <summary>
	/// Checks two alarm objects for equality.
	/// </summary>
	/// <param name="left">the object to the left of the = sign</param>
	/// <param name="right">the object to the right of the = sign</param>
	/// <returns>True if equal, False if not</returns>
	public static bool AreEqual(object left, object right) {
		VAlarm x = left == null ? new VAlarm() : (VAlarm)left;
		VAlarm y = right == null ? new VAlarm() : (VAlarm)right;

		return x.attachment.Equals(y.attachment) &&
			   x.format.Equals(y.format) &&
			   x.duration.Equals(y.duration) &&
			   x.description.Equals(y.description) &&
			   x.attendee.Equals(y.attendee) &&
			   x.summary.Equals(y.summary) &&
			   x.trigger.Equals(y.trigger) &&
			   x.action == y.action &&
			   x.repeat == y.repeat;
	}
} // end of VAlarm

} // end of namespace

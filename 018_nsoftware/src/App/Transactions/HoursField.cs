/*
 * Stores a time interval as a signed count of minutes in number. It reads plain minute counts,
 * duration text such as "PT2H30M", "h:mm" text and decimal hours. It writes the duration form to
 * XML and the "h:mm" form through GetText, and hasValue tracks whether anything was assigned.
 */
using System;
using System.Globalization;

namespace App.Transactions {
	internal sealed class HoursField : IntField {
		internal bool hasValue = false;

		internal HoursField() {
		}

		internal HoursField(Object owner, int initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, initial, name, tagName, requirement, returnMode, includeMode) {
			hasValue = false;
		}

		internal override void SetValue(String newValue) {
			bool parsed;
			if (newValue.Equals("")) {
				hasValue = false;
				this.number = 0;
			} else {
				// A plain integer is taken as minutes.
				parsed = int.TryParse(newValue, out this.number);
				// int.TryParse sets number to 0 on failure, so the fallback below starts from
				// zero.
				hasValue = parsed;
				if (!parsed) {
					try {
						newValue = newValue.Trim();
						int hours = 0;
						int minutes = 0;

						// Reads duration text. Example "PT2H30M": T is at 1, H at 3 and M at 6,
						// giving hours "2", minutes "30" and number 150. Example "-PT1H15M": sign
						// is -1 and T is at 2, giving hours 1, minutes 15 and number -75. Without
						// a T, timeAt is taken as 1, so digits are read from index 2.
						int sign = newValue[0] == '-' ? -1 : 1;
						int hoursAt = newValue.IndexOf("H");
						int minutesAt = newValue.IndexOf("M");
						int timeAt = newValue.IndexOf("T");
						if (timeAt == -1) {
							timeAt = 1;
						}
						if (hoursAt != -1) {
							hours = int.Parse(TextUtility.Substring(newValue, timeAt + 1, hoursAt));
							if (minutesAt != -1) {
								minutes = int.Parse(TextUtility.Substring(newValue, hoursAt + 1, minutesAt));
							}
						} else {
							// Without an H, the text between T and M is the whole minute count, so
							// "PT45M" gives 45.
							minutes = int.Parse(TextUtility.Substring(newValue, timeAt + 1, minutesAt));
						}
						this.number = (60 * hours + minutes) * sign;
					} catch (Exception) {
						this.number = 0;
						throw new QbStatus(110, "Invalid time interval representation " + newValue + ".");
					}
					hasValue = true;
				}
			}
		}

		internal override String GetFormattedValue() {
			// Integer division truncates toward zero, so -75 gives hours 1 and minutes 15, written
			// "-PT1H15M", the same text SetValue reads back. An unassigned field still writes
			// "PT0H0M".
			int hours = Math.Abs(this.number / 60);
			int minutes = Math.Abs(this.number) - 60 * hours;
			return (this.number < 0 ? "-" : "") + "PT" + hours + "H" + minutes + "M";
		}

		internal override String BuildXml() {
			return "<" + GetTagName() + ">" + GetFormattedValue() + "</" + GetTagName() + ">";
		}

		internal String GetText() {
			if (!hasValue) {
				return "";
			} else {
				int hours = Math.Abs(this.number / 60);
				int minutes = Math.Abs(this.number) - 60 * hours;
				// Example: 65 gives "1:05" and -75 gives "-1:15".
				return (this.number < 0 ? "-" : "") + hours + ":" + (minutes < 10 ? "0" : "") + minutes;
			}
		}

		internal void SetHoursMinutes(String time) {
			time = time.Trim();
			int hours, minutes, sign, colon;
			if (time.Length == 0) {
				this.number = 0;
				hasValue = false;
			} else {
				// "0" is a special case that sets hasValue, unlike the empty string.
				if (time.Equals("0")) {
					this.number = 0;
					hasValue = true;
				} else {
					// Any dot switches to decimal hours, so "1.5" means ninety minutes rather than
					// hours and minutes.
					if (time.IndexOf('.') != -1) {
						SetDecimalHours(time);
					} else {
						hours = 0;
						minutes = 0;
						sign = 1;
						if (time[0] == '-') {
							sign = -1;
							time = TextUtility.SubstringFrom(time, 1);
						}
						colon = time.IndexOf(':');
						if (colon == -1) {
							throw new QbStatus(110, "This property must be in the format hours:minutes. The colon is required.");
						}
						// Example: "2:30" gives 150 and "-1:15" gives -75. Minutes are not limited
						// to 59, so "1:90" gives 150. Non-numeric parts raise int.Parse's
						// FormatException rather than a QbStatus.
						hours = int.Parse(TextUtility.Substring(time, 0, colon));
						if (colon + 1 < time.Length) {
							minutes = int.Parse(TextUtility.SubstringFrom(time, colon + 1));
						} else {
							hours = int.Parse(time);
						}
						this.number = (60 * hours + minutes) * sign;
						hasValue = true;
					}
				}
			}
		}

		internal void SetDecimalHours(String time) {
			time = time.Trim();
			int hours = 0;
			double fraction = 0;
			int sign = 1;
			int dot;
			double remainder;
			if (time[0] == '-') {
				sign = -1;
				time = TextUtility.SubstringFrom(time, 1);
			}
			dot = time.IndexOf('.');
			if (dot == -1) {
				hours = int.Parse(time);
			} else {
				hours = int.Parse(TextUtility.Substring(time, 0, dot));
				// The digits after the dot are read as a fraction with the invariant culture, so
				// the dot works as the separator in any current culture.
				fraction = double.Parse("0." + TextUtility.SubstringFrom(time, dot + 1), CultureInfo.InvariantCulture);
			}
			while (fraction >= 1) {
				fraction /= 10;
			}
			// Converts the fraction to minutes, rounding half up. "2.26" gives 15.6 minutes,
			// rounded to 16, so number is 136; "-0.25" gives -15.
			fraction *= 60;
			remainder = fraction - ((int) fraction);
			if (remainder >= 0.5) {
				fraction++;
			}
			this.number = (hours * 60 + (int) fraction) * sign;
			hasValue = true;
		}

		/// <summary>
		/// True once a value has been assigned, including an explicit zero.
		/// </summary>
		internal override bool IsEmpty() {
			return hasValue;
		}

	}
}

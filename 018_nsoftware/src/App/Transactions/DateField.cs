/*
 * Text field for dates, stored as YYYY-MM-DD. Input is trimmed, and slash forms or short dash
 * forms in month-day-year order are rewritten to that layout. The result is then checked character
 * by character before it is stored.
 */
using System;

namespace App.Transactions {
	internal sealed class DateField : TextField {
		internal DateField() {
			this.defaultText = "";
		}

		internal DateField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, initial, name, tagName, requirement, returnMode, includeMode) {
			this.maxLength = 0;
		}

		/// <summary>
		/// Rewrites month, day, year into year-month-day, padding one-digit months and days with 0
		/// and prefixing two-digit years with 20. Example "3/7/24": first=1 and second=3, so month
		/// is "03" and day is "07". The length 6 minus 3 is 3, so the year becomes "2024", and the
		/// result is "2024-03-07". With fewer than two separators the text is returned unchanged.
		/// </summary>
		private String Normalize(String date, char separator) {
			String result = "";
			String year = "";
			String month = "";
			String day = "";
			int first = date.IndexOf(separator);
			int second = date.IndexOf(separator, first + 1);
			if (second == -1) {
				return date;
			}
			if (first == 1) {
				month = "0";
			}
			month += TextUtility.Substring(date, 0, first);
			if (second - first == 2) {
				day = "0";
			}
			day += TextUtility.Substring(date, first + 1, second);
			if (date.Length - second == 3) {
				year = "20";
			}
			year += TextUtility.SubstringFrom(date, second + 1);
			result = year + "-" + month + "-" + day;
			return result;
		}

		private String NormalizeSeparators(String date) {
			if (date.IndexOf('/') != -1) {
				return Normalize(date, '/');
			}
			// A dash within the first three characters means month first, as in "3-7-2024".
			// "2024-03-07" has its first dash at index 4 and passes through as is.
			if ((date.IndexOf('-') < 3) && (date.IndexOf('-') > -1)) {
				return Normalize(date, '-');
			}
			return date;
		}

		internal override void AssignValue(String newValue) {
			bool valid;
			int index;
			if (newValue == null) {
				throw new QbStatus(103, "Bad date format. Dates may be YYYY-MM-DD.");
			} else {
				// A value equal to the default is stored without trimming or checks, so the
				// default (empty for the parameterless constructor) is always accepted.
				if (!newValue.Equals(this.defaultText)) {
					newValue = newValue.Trim();
					newValue = this.NormalizeSeparators(newValue);
					valid = true;
					// Checks shape only: four digits, a dash, two digits, a dash, two digits.
					// Anything else raises status 103.
					if (newValue.Length != 10) {
						valid = false;
					} else {
						for (index = 0; index < 4; index++) {
							if ((newValue[index] < '0') || (newValue[index] > '9')) {
								valid = false;
							}
						}
						for (index = 5; index < 7; index++) {
							if ((newValue[index] < '0') || (newValue[index] > '9')) {
								valid = false;
							}
						}
						for (index = 8; index < 10; index++) {
							if ((newValue[index] < '0') || (newValue[index] > '9')) {
								valid = false;
							}
						}
						if (newValue[4] != '-') {
							valid = false;
						}
						if (newValue[7] != '-') {
							valid = false;
						}
					}
					if (!valid) {
						throw new QbStatus(103, "Bad date format " + newValue + ". Dates may be YYYY-MM-DD.");
					}
				}
				this.text = newValue;
			}
		}

	}
}

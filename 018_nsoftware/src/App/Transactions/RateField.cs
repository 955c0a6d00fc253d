/*
 * Holds a rate as the text it was given, after checking that the text parses as a float. Storing
 * the text rather than the parsed number keeps the caller's digits, so "1.50" is written back as
 * "1.50".
 */
using System;

namespace App.Transactions {
    internal sealed class RateField : QbField {
        protected internal String rate, defaultRate;

        internal RateField() {
        }

		internal RateField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.rate = initial;
			this.defaultRate = initial;
		}

		internal void IncludeAndSet(String newValue) {
			SetIncluded(true);
			AssignRate(newValue);
		}

		/// <summary>
		/// Null or empty input clears the rate to "", which counts as set whenever the default is
		/// not empty.
		/// </summary>
		internal override void SetValue(String newValue) {
			if (newValue == null || newValue.Equals("")) {
				this.rate = "";
			} else {
				try {
					// float.Parse uses the invariant culture, so "1.5" is accepted whatever the
					// current decimal separator is.
					float parsed = float.Parse(newValue, System.Globalization.CultureInfo.InvariantCulture);
				} catch (FormatException) {
					throw new QbStatus(108, "Internal Error: Failure to parse float " + newValue);
				}
				this.rate = newValue;
			}
		}

		internal void AssignRate(String newValue) {
			SetValue(newValue);
		}

		internal String GetRate() {
			return this.rate;
		}

		internal String GetDefaultRate() {
			return this.defaultRate;
		}

		internal override String GetFormattedValue() {
			return this.rate;
		}

		/// <summary>
		/// True when the stored text differs from the initial text. The comparison is on
		/// characters, so "1.5" and "1.50" differ.
		/// </summary>
		internal override bool IsEmpty() {
			return !this.rate.Equals(this.defaultRate);
		}

		internal override String BuildXml() {
			return "<" + GetTagName() + ">" + this.rate + "</" + GetTagName() + ">";
		}
    }
}
